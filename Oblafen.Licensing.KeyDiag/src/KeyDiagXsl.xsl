<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the LicenseSummary document that XmlHelper.GenerateXmlDom builds into the saved HTML report. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />

  <xsl:template match="LicenseSummary">
    <html>
      <head>
        <title>Oblafen License Key</title>
        <style type="text/css">
          body { font-family: Verdana, sans-serif; font-size: 10pt; }
          table { border-collapse: collapse; margin-left: 40px; }
          caption { text-align: left; color: midnightblue; font-weight: bold; }
          caption.KeyLicense { font-size: 18pt; }
          caption.Options { font-size: 14pt; }
          td { padding: 1px 12px 1px 2px; }
        </style>
      </head>
      <body>
        <xsl:apply-templates />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="EmptySpace | OptionEmptySpace | OptionGroupEmptySpace">
    <br />
  </xsl:template>

  <xsl:template match="KeyLicense | ProductOptions">
    <table>
      <xsl:if test="string(*/Caption) != ''">
        <caption>
          <xsl:attribute name="class">
            <xsl:choose>
              <xsl:when test="Header">KeyLicense</xsl:when>
              <xsl:when test="OptionHeader">Options</xsl:when>
              <xsl:otherwise>OptionGroup</xsl:otherwise>
            </xsl:choose>
          </xsl:attribute>
          <xsl:value-of select="*/Caption" />
        </caption>
      </xsl:if>
      <xsl:apply-templates select="BlankRow | EvenRow | OddRow" />
    </table>
  </xsl:template>

  <xsl:template match="BlankRow">
    <tr><td colspan="2">&#160;</td></tr>
  </xsl:template>

  <xsl:template match="EvenRow">
    <tr>
      <td><xsl:value-of select="Name" /></td>
      <td><xsl:value-of select="Value" /></td>
    </tr>
  </xsl:template>

  <xsl:template match="OddRow">
    <tr bgcolor="#e5ecf3">
      <td><xsl:value-of select="Name" /></td>
      <td><xsl:value-of select="Value" /></td>
    </tr>
  </xsl:template>
</xsl:stylesheet>
