<?xml version="1.0" encoding="utf-8"?>
<!-- Shows every value of the document as a row: the name of its element (with the parent's name)
     and its text. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/">
    <html>
      <head><title>Tờ khai</title></head>
      <body>
        <h2>Tờ khai</h2>
        <table border="1" cellpadding="3">
          <xsl:for-each select="//*[not(*)][normalize-space(.) != '']">
            <tr>
              <td><xsl:value-of select="concat(local-name(..), '/', local-name())" /></td>
              <td><xsl:value-of select="normalize-space(.)" /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
