<?xml version="1.0" encoding="us-ascii"?>
<!-- SyleToComboBox markup: the box (selected item or DefaultIcon/DefaultText, main arrow), then after
     the split marker the item list with its slider, which ComboBox.js moves into the shared container
     cbcv when it opens. The variables are set by GenerateHTML; keep them empty here. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" indent="no"/>

<xsl:variable name="InstanceID"/>
<xsl:variable name="ID"/>
<xsl:variable name="IDCRC"/>
<xsl:variable name="ApplicationPath"/>
<xsl:variable name="AutoPostBackOnItemClick"/>
<xsl:variable name="ClientSideOnItemClick"/>
<xsl:variable name="DefaultIcon"/>
<xsl:variable name="DefaultIconWidth"/>
<xsl:variable name="DefaultIconHeight"/>
<xsl:variable name="MainArrow"/>
<xsl:variable name="MainArrowWidth"/>
<xsl:variable name="MainArrowHeight"/>
<xsl:variable name="SliderArrowUp"/>
<xsl:variable name="SliderArrowUpWidth"/>
<xsl:variable name="SliderArrowUpHeight"/>
<xsl:variable name="SliderArrowDown"/>
<xsl:variable name="SliderArrowDownWidth"/>
<xsl:variable name="SliderArrowDownHeight"/>
<xsl:variable name="SliderRuler"/>
<xsl:variable name="SliderRulerWidth"/>
<xsl:variable name="SliderRulerHeight"/>
<xsl:variable name="CSSClassesPrefix"/>
<xsl:variable name="SkinFolder"/>
<xsl:variable name="DefaultText"/>
<xsl:variable name="position"/>
<xsl:variable name="left"/>
<xsl:variable name="top"/>
<xsl:variable name="width"/>
<xsl:variable name="zIndex"/>
<xsl:variable name="SelectedItemID"/>

<xsl:template match="/">
	<xsl:variable name="p" select="string($CSSClassesPrefix)"/>
	<xsl:variable name="sel" select="/ComboBox/item[@id = string($SelectedItemID)][1]"/>
	<div id="{$IDCRC}" class="{$p}Box">
		<xsl:attribute name="style">position:<xsl:value-of select="$position"/>;<xsl:if test="$position = 'Absolute'">left:<xsl:value-of select="$left"/>px;top:<xsl:value-of select="$top"/>px;</xsl:if>width:<xsl:value-of select="$width"/>px;z-index:<xsl:value-of select="$zIndex"/>;</xsl:attribute>
		<input type="hidden" id="{$IDCRC}h" name="{$IDCRC}h" value="{$IDCRC}_{$SelectedItemID}"/>
		<table class="{$p}BoxTable" cellspacing="0" cellpadding="0" style="width:100%"><tr>
			<td id="{$IDCRC}t" class="{$p}BoxText">
				<xsl:choose>
					<xsl:when test="$sel"><xsl:apply-templates select="$sel" mode="c"/></xsl:when>
					<xsl:otherwise>
						<xsl:if test="string($DefaultIcon) != ''"><img class="{$p}Icon" src="{$DefaultIcon}" width="{$DefaultIconWidth}" height="{$DefaultIconHeight}" alt=""/></xsl:if>
						<span><xsl:value-of select="$DefaultText"/></span>
					</xsl:otherwise>
				</xsl:choose>
			</td>
			<td class="{$p}BoxArrow" style="width:{$MainArrowWidth}px"><img id="{$IDCRC}a" src="{$MainArrow}" width="{$MainArrowWidth}" height="{$MainArrowHeight}" alt=""/></td>
		</tr></table>
	</div>
	<xsl:text>X6XFXX2XXSXXYX8XX</xsl:text>
	<div id="{$IDCRC}l" class="{$p}List" style="display:none">
		<table cellspacing="0" cellpadding="0" style="width:100%"><tr>
			<td style="vertical-align:top"><div id="{$IDCRC}c" class="{$p}ListContent"><xsl:apply-templates select="/ComboBox/*"/></div></td>
			<td id="{$IDCRC}s" class="{$p}Slider" style="display:none;vertical-align:top;width:{$SliderArrowUpWidth}px">
				<img id="{$IDCRC}su" src="{$SliderArrowUp}" width="{$SliderArrowUpWidth}" height="{$SliderArrowUpHeight}" alt=""/>
				<div id="{$IDCRC}sb" class="{$p}SliderBar"><img id="{$IDCRC}sr" src="{$SliderRuler}" width="{$SliderRulerWidth}" height="{$SliderRulerHeight}" alt=""/></div>
				<img id="{$IDCRC}sd" src="{$SliderArrowDown}" width="{$SliderArrowDownWidth}" height="{$SliderArrowDownHeight}" alt=""/>
			</td>
		</tr></table>
	</div>
</xsl:template>

<!-- An item: its id, postback flag, client code, link and target ride on the element for ComboBox.js. -->
<xsl:template match="item">
	<xsl:variable name="p" select="string($CSSClassesPrefix)"/>
	<xsl:variable name="off" select="translate(@disabled, 'TRUE', 'true') = 'true'"/>
	<div id="{$IDCRC}_{@id}" data-i="{@id}">
		<xsl:attribute name="class"><xsl:value-of select="$p"/>Item<xsl:if test="@id = string($SelectedItemID)"><xsl:value-of select="concat(' ', $p, 'ItemSelected')"/></xsl:if><xsl:if test="$off"><xsl:value-of select="concat(' ', $p, 'ItemDisabled')"/></xsl:if></xsl:attribute>
		<xsl:attribute name="data-pb"><xsl:choose><xsl:when test="@AutoPostBackOnItemClick != ''"><xsl:value-of select="@AutoPostBackOnItemClick"/></xsl:when><xsl:otherwise><xsl:value-of select="$AutoPostBackOnItemClick"/></xsl:otherwise></xsl:choose></xsl:attribute>
		<xsl:if test="$off"><xsl:attribute name="data-d">1</xsl:attribute></xsl:if>
		<xsl:if test="@ClientSideOnItemClick != ''"><xsl:attribute name="data-clk"><xsl:value-of select="@ClientSideOnItemClick"/></xsl:attribute></xsl:if>
		<xsl:if test="@href != ''">
			<xsl:attribute name="data-href"><xsl:choose><xsl:when test="starts-with(@href, '~')"><xsl:value-of select="concat($ApplicationPath, substring(@href, 2))"/></xsl:when><xsl:otherwise><xsl:value-of select="@href"/></xsl:otherwise></xsl:choose></xsl:attribute>
		</xsl:if>
		<xsl:if test="@target != ''"><xsl:attribute name="data-tgt"><xsl:value-of select="@target"/></xsl:attribute></xsl:if>
		<xsl:if test="@tooltip != ''"><xsl:attribute name="title"><xsl:value-of select="@tooltip"/></xsl:attribute></xsl:if>
		<xsl:if test="@leftSpan != ''"><xsl:attribute name="style">padding-left:<xsl:value-of select="@leftSpan"/>px</xsl:attribute></xsl:if>
		<xsl:apply-templates select="." mode="c"/>
	</div>
</xsl:template>

<!-- What an item shows, in the list and in the box: its icon and title. -->
<xsl:template match="item" mode="c">
	<xsl:if test="@icon != ''">
		<img class="{$CSSClassesPrefix}Icon" src="{$SkinFolder}{@icon}" alt="">
			<xsl:if test="@iconWidth != ''"><xsl:attribute name="width"><xsl:value-of select="@iconWidth"/></xsl:attribute></xsl:if>
			<xsl:if test="@iconHeight != ''"><xsl:attribute name="height"><xsl:value-of select="@iconHeight"/></xsl:attribute></xsl:if>
		</img>
	</xsl:if>
	<span><xsl:value-of select="@title"/></span>
</xsl:template>

<xsl:template match="separator">
	<div class="{$CSSClassesPrefix}Separator"></div>
</xsl:template>

<xsl:template match="*"/>

</xsl:stylesheet>
