<?xml version="1.0" encoding="utf-8"?>
<!-- The stylesheet RssWriter names in its feeds: shows an RSS 2.0 feed in a browser as a page of its posts. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:dc="http://purl.org/dc/elements/1.1/">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/rss/channel">
    <html>
      <head><meta charset="utf-8" /><title><xsl:value-of select="title" /></title></head>
      <body>
        <h1><a href="{link}"><xsl:value-of select="title" /></a></h1>
        <p><xsl:value-of select="description" /></p>
        <xsl:for-each select="item">
          <h3><a href="{link}"><xsl:value-of select="title" /></a></h3>
          <p><xsl:value-of select="dc:creator" /> <xsl:text> </xsl:text><xsl:value-of select="pubDate" /></p>
          <div><xsl:value-of select="description" disable-output-escaping="yes" /></div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
