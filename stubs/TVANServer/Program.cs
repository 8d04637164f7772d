// Stand-in for the TVAN provider's SOAP service (TVANService.asmx), which is not on this machine.
// It answers, on 127.0.0.1 only, the six operations ObleRo calls: GetCurrentDateTime,
// RequestMsgByTaxCode, ConfirmGotMsgByRefWithType, SendMsgWithType, ConfirmMsgWithType and
// RefuseSignMsg. Declarations waiting for the director are files in the inbox folder
// (<inbox>/<MST>/<file>.pdf|.xlsx|.docx|.xml with <file>.info beside it); signed returns are stored
// in the outbox folder (<outbox>/<MST>/). See README.md, "TVAN stand-in".
//
// Usage: dotnet TVANServer.dll [--port 8731] [--inbox DIR] [--outbox DIR]
// (the same keys are read from the environment: port, inbox, outbox).
using SoapCore;
using TVANServer;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
int port = int.Parse(builder.Configuration["port"] ?? "8731");
string inbox = Path.GetFullPath(builder.Configuration["inbox"] ?? "tvan-data/inbox");
string outbox = Path.GetFullPath(builder.Configuration["outbox"] ?? "tvan-data/outbox");
builder.WebHost.ConfigureKestrel(k => k.Listen(System.Net.IPAddress.Loopback, port));
builder.Services.AddSoapCore();
builder.Services.AddSingleton(new Store(inbox, outbox));
builder.Services.AddSingleton<ITVANService, TVANServiceImpl>();

var app = builder.Build();
((IApplicationBuilder)app).UseSoapEndpoint<ITVANService>("/TVANService.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
Console.WriteLine("TVAN stand-in on http://127.0.0.1:" + port + "/TVANService.asmx inbox=" + inbox + " outbox=" + outbox);
app.Run();
