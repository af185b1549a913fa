<?xml version="1.0" encoding="utf-8"?>
<!-- SyleToMenu markup. Input: the menu document with the settings GenerateHTML appends to the root.
     Ids: bar CRC, item CRC_<id>, submenu block CRC-s_<parent id>, arrow CRC-a_<id>, icon CRC-i_<id>,
     image CRC-m_<id> ("-" never occurs in an item id). Menu.js reads the data-* attributes. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" indent="no"/>

<xsl:variable name="R" select="/*"/>
<xsl:variable name="crc" select="$R/IDCRC"/>
<xsl:variable name="ccp" select="$R/CSSClassesPrefix"/>
<xsl:variable name="hor" select="$R/Orientation='Horizontal'"/>
<xsl:variable name="bm" select="$R/BuilderMode='true'"/>
<xsl:variable name="sf">
	<xsl:choose>
		<xsl:when test="$bm">'+Path+'</xsl:when>
		<xsl:otherwise><xsl:value-of select="$R/SkinFolderComplete"/></xsl:otherwise>
	</xsl:choose>
</xsl:variable>

<xsl:template match="/">
	<xsl:choose>
		<xsl:when test="$R/AjaxReq='true'">
			<xsl:for-each select="$R">
				<xsl:call-template name="block">
					<xsl:with-param name="pid" select="ParentID"/>
					<xsl:with-param name="cls" select="CSS_SubMenuDIV"/>
					<xsl:with-param name="lv" select="Level"/>
				</xsl:call-template>
			</xsl:for-each>
		</xsl:when>
		<xsl:otherwise>
			<div id="{$crc}" class="{$ccp}MainDIV" style="position:{$R/Position};left:{$R/Left};top:{$R/Top};z-index:{$R/zIndex};" onmouseover="dm.bo(this,event)" onmouseout="dm.bu(this,event)">
				<table cellpadding="0" cellspacing="0" class="{$ccp}MainTABLE">
					<xsl:choose>
						<xsl:when test="$hor">
							<tr><xsl:apply-templates select="$R/item|$R/separator"><xsl:with-param name="lv" select="1"/></xsl:apply-templates></tr>
						</xsl:when>
						<xsl:otherwise>
							<xsl:for-each select="$R/item|$R/separator">
								<tr><xsl:apply-templates select="."><xsl:with-param name="lv" select="1"/></xsl:apply-templates></tr>
							</xsl:for-each>
						</xsl:otherwise>
					</xsl:choose>
				</table>
			</div>
			<xsl:text>XRXXVXXSXXHXJXIXO</xsl:text>
			<xsl:if test="$R/LoadOnDemand!='true'">
				<xsl:for-each select="$R//item[item]">
					<xsl:call-template name="block">
						<xsl:with-param name="pid" select="@id"/>
						<xsl:with-param name="cls" select="@CSS_SubMenuDIV"/>
						<xsl:with-param name="lv" select="count(ancestor-or-self::item) + 1"/>
					</xsl:call-template>
				</xsl:for-each>
			</xsl:if>
		</xsl:otherwise>
	</xsl:choose>
</xsl:template>

<!-- One submenu: the children of the context node (a parent item, or the callback root) as rows. -->
<xsl:template name="block">
	<xsl:param name="pid"/>
	<xsl:param name="cls"/>
	<xsl:param name="lv"/>
	<div id="{$crc}-s_{$pid}" style="position:absolute;display:none;left:0px;top:0px;" onmouseover="dm.bo(this,event)" onmouseout="dm.bu(this,event)">
		<xsl:attribute name="class"><xsl:value-of select="$ccp"/><xsl:choose><xsl:when test="$cls!=''"><xsl:value-of select="$cls"/></xsl:when><xsl:otherwise>SubMenuDIV</xsl:otherwise></xsl:choose></xsl:attribute>
		<div>
			<table cellpadding="0" cellspacing="0" class="{$ccp}SubMenuTABLE">
				<xsl:for-each select="item|separator">
					<tr><xsl:apply-templates select="."><xsl:with-param name="lv" select="$lv"/></xsl:apply-templates></tr>
				</xsl:for-each>
			</table>
		</div>
	</div>
</xsl:template>

<xsl:template match="item">
	<xsl:param name="lv"/>
	<xsl:variable name="sub" select="item or @arrow='yes'"/>
	<td id="{$crc}_{@id}" onmouseover="dm.ov(this,event)" onmouseout="dm.ou(this,event)" onclick="dm.c(this,event)">
		<xsl:attribute name="class"><xsl:value-of select="$ccp"/><xsl:choose><xsl:when test="@CSS_ItemTD!=''"><xsl:value-of select="@CSS_ItemTD"/></xsl:when><xsl:otherwise>ItemTD</xsl:otherwise></xsl:choose></xsl:attribute>
		<xsl:if test="$sub"><xsl:attribute name="data-s">1</xsl:attribute></xsl:if>
		<xsl:if test="@AutoPostBackOnItemClick='true' or (not(@AutoPostBackOnItemClick!='') and $R/AutoPostBackOnItemClick='true')">
			<xsl:attribute name="data-pb">1</xsl:attribute>
		</xsl:if>
		<xsl:if test="@href!=''">
			<xsl:attribute name="data-h"><xsl:call-template name="rep"><xsl:with-param name="t" select="@href"/><xsl:with-param name="f" select="'~'"/><xsl:with-param name="r" select="$R/ApplicationPath"/></xsl:call-template></xsl:attribute>
		</xsl:if>
		<xsl:if test="@target!=''"><xsl:attribute name="data-t"><xsl:value-of select="@target"/></xsl:attribute></xsl:if>
		<xsl:if test="@ClientSideOnItemClick!=''">
			<xsl:attribute name="data-cl"><xsl:call-template name="q"><xsl:with-param name="t" select="@ClientSideOnItemClick"/></xsl:call-template></xsl:attribute>
		</xsl:if>
		<xsl:if test="@SubMenuMarginLeft!=''"><xsl:attribute name="data-ml"><xsl:value-of select="@SubMenuMarginLeft"/></xsl:attribute></xsl:if>
		<xsl:if test="@SubMenuMarginTop!=''"><xsl:attribute name="data-mt"><xsl:value-of select="@SubMenuMarginTop"/></xsl:attribute></xsl:if>
		<table cellpadding="0" cellspacing="0" width="100%">
			<tr>
				<xsl:if test="@icon!=''">
					<td class="{$ccp}IconTD"><img id="{$crc}-i_{@id}" src="{$sf}{@icon}" alt=""><xsl:call-template name="wh"><xsl:with-param name="w" select="@iconWidth"/><xsl:with-param name="h" select="@iconHeight"/></xsl:call-template></img></td>
				</xsl:if>
				<td class="{$ccp}TextTD">
					<xsl:if test="@image!=''">
						<img id="{$crc}-m_{@id}" src="{$sf}{@image}" alt=""><xsl:call-template name="wh"><xsl:with-param name="w" select="@imageWidth"/><xsl:with-param name="h" select="@imageHeight"/></xsl:call-template></img>
					</xsl:if>
					<xsl:variable name="tt"><xsl:call-template name="q"><xsl:with-param name="t" select="@title"/></xsl:call-template></xsl:variable>
					<xsl:value-of select="$tt" disable-output-escaping="yes"/>
				</td>
				<xsl:if test="$sub">
					<xsl:variable name="a">
						<xsl:choose>
							<xsl:when test="$lv=1 and $hor"><xsl:value-of select="$R/ArrowDown"/></xsl:when>
							<xsl:otherwise><xsl:value-of select="$R/ArrowRight"/></xsl:otherwise>
						</xsl:choose>
					</xsl:variable>
					<td class="{$ccp}ArrowTD">
						<xsl:if test="$a!=''">
							<xsl:value-of select="substring-before($a,'imgID')" disable-output-escaping="yes"/>
							<xsl:value-of select="concat($crc,'-a_',@id)"/>
							<xsl:value-of select="substring-after($a,'imgID')" disable-output-escaping="yes"/>
						</xsl:if>
					</td>
				</xsl:if>
			</tr>
		</table>
	</td>
</xsl:template>

<xsl:template match="separator">
	<td id="{$crc}_{@id}">
		<xsl:attribute name="class"><xsl:value-of select="$ccp"/><xsl:choose><xsl:when test="@CSS_SeparatorTD!=''"><xsl:value-of select="@CSS_SeparatorTD"/></xsl:when><xsl:otherwise>SeparatorTD</xsl:otherwise></xsl:choose></xsl:attribute>
		<div></div>
	</td>
</xsl:template>

<xsl:template name="wh">
	<xsl:param name="w"/>
	<xsl:param name="h"/>
	<xsl:if test="$w!=''"><xsl:attribute name="width"><xsl:value-of select="$w"/></xsl:attribute></xsl:if>
	<xsl:if test="$h!=''"><xsl:attribute name="height"><xsl:value-of select="$h"/></xsl:attribute></xsl:if>
</xsl:template>

<!-- In builder mode the markup becomes a single-quoted script string: apostrophes are written as &#39;. -->
<xsl:template name="q">
	<xsl:param name="t"/>
	<xsl:choose>
		<xsl:when test="$bm"><xsl:call-template name="rep"><xsl:with-param name="t" select="$t"/><xsl:with-param name="f">'</xsl:with-param><xsl:with-param name="r" select="'&amp;#39;'"/></xsl:call-template></xsl:when>
		<xsl:otherwise><xsl:value-of select="$t"/></xsl:otherwise>
	</xsl:choose>
</xsl:template>

<xsl:template name="rep">
	<xsl:param name="t"/>
	<xsl:param name="f"/>
	<xsl:param name="r"/>
	<xsl:choose>
		<xsl:when test="contains($t,$f)"><xsl:value-of select="concat(substring-before($t,$f),$r)"/><xsl:call-template name="rep"><xsl:with-param name="t" select="substring-after($t,$f)"/><xsl:with-param name="f" select="$f"/><xsl:with-param name="r" select="$r"/></xsl:call-template></xsl:when>
		<xsl:otherwise><xsl:value-of select="$t"/></xsl:otherwise>
	</xsl:choose>
</xsl:template>

</xsl:stylesheet>
