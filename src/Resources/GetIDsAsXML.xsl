<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"><xsl:output method="html" indent="no"/>
<xsl:template match="/"><r><xsl:apply-templates select="/*/*"/></r></xsl:template>
<xsl:template match="*[@id!='']"><xsl:element name="{concat('i',@id)}"><xsl:apply-templates select="*"/></xsl:element></xsl:template>
<xsl:template match="*"><xsl:apply-templates select="*"/></xsl:template></xsl:stylesheet>
