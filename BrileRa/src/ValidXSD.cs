/*
 * Validates an XML file against an XSD registered for one tax declaration namespace and gathers
 * the errors in the static listError. Check replaces the list, builds reader settings with schema
 * validation, then reads the file to its end so every node passes through validation.
 * ValidationCallBack prints each event and keeps only the non-warning ones, so callers read
 * listError after Check returns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;


public class ValidXSD
{
    public static List<ValidationEventArgs> listError = new List<ValidationEventArgs>();

    static void ValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs args)
    {
        // Warnings are printed but not recorded, so listError holds errors only.
        if (args.Severity == System.Xml.Schema.XmlSeverityType.Warning)
            Console.WriteLine("\tWarning: Matching schema not found.  No validation occurred." + args.Message);
        else
        {
            listError.Add(args);
            Console.WriteLine("\tValidation error: " + args.Message);
        }
    }
    public static void Check(string filePath, string pathXSD)
    {
        // A new list is assigned rather than clearing the old one, so a reference taken from an
        // earlier call keeps that call's results.
        listError = new List<ValidationEventArgs>();
        System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
        settings.XmlResolver = null;
        settings.ValidationType = System.Xml.ValidationType.Schema;
        settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ProcessInlineSchema;
        settings.ProhibitDtd = false;


        settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ProcessSchemaLocation;
        // Without this flag, warnings would not reach the callback at all.
        settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings;
        settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationCallBack);


        // The schema is loaded and compiled here, so an unreadable or invalid XSD throws before
        // the data file is opened.
        settings.Schemas.Add("http://kekhaithue.gdt.gov.vn/TKhaiThue", pathXSD);

        // Create the XmlReader object.
        System.Xml.XmlReader reader = System.Xml.XmlReader.Create(
            filePath, settings);

        // Parse the file. 
        try
        {
            while (reader.Read()) ;
        }
        finally
        {
            // Closed also when parsing throws, so the file is not left locked.
            reader.Close();
        }
        reader = null;
    }
}
