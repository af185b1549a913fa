<?xml version="1.0" encoding="utf-8"?>
<!-- SyleToTreeView markup. Input: the tree XML with the settings elements GenerateHTML appends.
     Element ids, shared with TreeView.js (C = IDCRC): C_tv root, C_t_<id> toggle, C_k_<id> check
     box, C_i_<id> icon, C_s_<id> title cell, C_c_<id> children container, C_p_<id> separator.
     For the GetItems callback only the children of AjaxNID are written, between the markers and
     with [ ] for < > (a literal bracket doubled). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:msxsl="urn:schemas-microsoft-com:xslt" exclude-result-prefixes="msxsl">
<xsl:output method="html" indent="no" encoding="utf-8"/>

<xsl:variable name="crc" select="/*/IDCRC/@val"/>
<xsl:variable name="ccp" select="/*/CSSClassesPrefix/@val"/>
<xsl:variable name="sfu" select="/*/SkinFolderURL/@val"/>
<xsl:variable name="lines" select="/*/ShowLines/@val='true'"/>
<xsl:variable name="lod" select="boolean(/*/LoadOnDemand)"/>
<xsl:variable name="chk" select="boolean(/*/CheckBoxes)"/>
<xsl:variable name="lw" select="/*/LineImgWidth/@val"/>
<xsl:variable name="lh" select="/*/LineImgHeight/@val"/>
<xsl:variable name="ow" select="/*/OpenCloseImgWidth/@val"/>
<xsl:variable name="oh" select="/*/OpenCloseImgHeight/@val"/>

<xsl:template match="/">
  <xsl:choose>
    <xsl:when test="/*/AjaxRequest">
      <xsl:variable name="f">
        <xsl:apply-templates select="//item[@id=/*/AjaxNID/@val]/*[self::item or self::separator]">
          <xsl:with-param name="ajx" select="true()"/>
        </xsl:apply-templates>
      </xsl:variable>
      <xsl:text>ADF##560EDS##QW1ZX</xsl:text>
      <xsl:apply-templates select="msxsl:node-set($f)/node()" mode="enc"/>
      <xsl:text>BYJR%%YW270NBD**#56</xsl:text>
    </xsl:when>
    <xsl:otherwise>
      <div id="{$crc}_tv" class="{$ccp}TreeView" onscroll="tv.sc('{$crc}')">
        <xsl:if test="/*/Position/@val='absolute'">
          <xsl:attribute name="style">position:absolute;left:<xsl:value-of select="/*/Left/@val"/>;top:<xsl:value-of select="/*/Top/@val"/>;z-index:<xsl:value-of select="/*/zIndex/@val"/>;</xsl:attribute>
        </xsl:if>
        <xsl:apply-templates select="/*/item|/*/separator"/>
      </div>
    </xsl:otherwise>
  </xsl:choose>
</xsl:template>

<xsl:template match="item">
  <xsl:param name="ajx" select="false()"/>
  <xsl:variable name="id" select="@id"/>
  <xsl:variable name="kids" select="item|separator"/>
  <xsl:variable name="open" select="@opened='true'"/>
  <xsl:variable name="first" select="not(parent::item) and not(preceding-sibling::item)"/>
  <xsl:variable name="pos">
    <xsl:choose>
      <xsl:when test="following-sibling::item and $first">Top</xsl:when>
      <xsl:when test="following-sibling::item">Mdl</xsl:when>
      <xsl:when test="$first">Sng</xsl:when>
      <xsl:otherwise>Btm</xsl:otherwise>
    </xsl:choose>
  </xsl:variable>
  <xsl:variable name="cls">
    <xsl:call-template name="cls"><xsl:with-param name="n" select="'ItemTD'"/></xsl:call-template>
  </xsl:variable>
  <table border="0" cellpadding="0" cellspacing="0"><tr>
    <xsl:for-each select="ancestor::item">
      <td style="width:{$lw}px;">
        <xsl:if test="$lines and following-sibling::item">
          <xsl:attribute name="style">width:<xsl:value-of select="$lw"/>px;background-image:url(<xsl:value-of select="/*/LnVrt/@val"/>);background-repeat:repeat-y;</xsl:attribute>
        </xsl:if>
      </td>
    </xsl:for-each>
    <td style="width:{$lw}px;">
      <xsl:choose>
        <xsl:when test="$kids">
          <img id="{$crc}_t_{$id}" data-p="{$pos}" width="{$ow}" height="{$oh}" alt="" style="cursor:pointer;" onclick="tv.t('{$crc}','{$id}')">
            <xsl:attribute name="src">
              <xsl:choose>
                <xsl:when test="$open"><xsl:value-of select="/*/*[name()=concat('Cll',$pos)]/@val"/></xsl:when>
                <xsl:otherwise><xsl:value-of select="/*/*[name()=concat('Exp',$pos)]/@val"/></xsl:otherwise>
              </xsl:choose>
            </xsl:attribute>
          </img>
        </xsl:when>
        <xsl:when test="$lines">
          <img src="{/*/*[name()=concat('Ln',$pos)]/@val}" width="{$lw}" height="{$lh}" alt=""/>
        </xsl:when>
      </xsl:choose>
    </td>
    <xsl:if test="$chk">
      <td><img id="{$crc}_k_{$id}" src="{/*/ChkBx/@val}" width="{/*/ChkBxWidth/@val}" height="{/*/ChkBxHeight/@val}" alt="" style="cursor:pointer;" onclick="tv.k('{$crc}','{$id}')"/></td>
    </xsl:if>
    <xsl:if test="@icon!=''">
      <td><img id="{$crc}_i_{$id}" alt="">
        <xsl:attribute name="src">
          <xsl:value-of select="$sfu"/>
          <xsl:choose>
            <xsl:when test="$open and @iconOpen!=''"><xsl:value-of select="@iconOpen"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="@icon"/></xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
        <xsl:if test="@iconWidth!=''"><xsl:attribute name="width"><xsl:value-of select="@iconWidth"/></xsl:attribute></xsl:if>
        <xsl:if test="@iconHeight!=''"><xsl:attribute name="height"><xsl:value-of select="@iconHeight"/></xsl:attribute></xsl:if>
      </img></td>
    </xsl:if>
    <td id="{$crc}_s_{$id}" data-cn="{$cls}" onclick="tv.c('{$crc}','{$id}')" onmouseover="tv.h('{$crc}','{$id}',1)" onmouseout="tv.h('{$crc}','{$id}',0)">
      <xsl:attribute name="data-ch"><xsl:call-template name="cls"><xsl:with-param name="n" select="'ItemHoveredTD'"/></xsl:call-template></xsl:attribute>
      <xsl:attribute name="data-cs"><xsl:call-template name="cls"><xsl:with-param name="n" select="'ItemSelectedTD'"/></xsl:call-template></xsl:attribute>
      <xsl:attribute name="class">
        <xsl:choose>
          <xsl:when test="@selected='true'"><xsl:call-template name="cls"><xsl:with-param name="n" select="'ItemSelectedTD'"/></xsl:call-template></xsl:when>
          <xsl:otherwise><xsl:value-of select="$cls"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:if test="@tooltip!=''"><xsl:attribute name="title"><xsl:value-of select="@tooltip"/></xsl:attribute></xsl:if>
      <xsl:if test="@href!=''">
        <xsl:attribute name="data-href">
          <xsl:choose>
            <xsl:when test="starts-with(@href,'~')"><xsl:value-of select="concat(/*/ApplicationPath/@val,substring(@href,2))"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="@href"/></xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
      </xsl:if>
      <xsl:if test="@target!=''"><xsl:attribute name="data-target"><xsl:value-of select="@target"/></xsl:attribute></xsl:if>
      <xsl:if test="@ClientSideOnItemClick!=''"><xsl:attribute name="data-clk"><xsl:value-of select="@ClientSideOnItemClick"/></xsl:attribute></xsl:if>
      <xsl:if test="@AutoPostBackOnItemClick='true' or (not(@AutoPostBackOnItemClick) and /*/AutoPostBackOnItemClick/@val='true')">
        <xsl:attribute name="data-apb">true</xsl:attribute>
      </xsl:if>
      <xsl:call-template name="raw"><xsl:with-param name="t" select="@title"/><xsl:with-param name="ajx" select="$ajx"/></xsl:call-template>
    </td>
  </tr></table>
  <xsl:if test="$kids">
    <div id="{$crc}_c_{$id}" style="display:none;">
      <xsl:if test="$open"><xsl:attribute name="style">display:block;</xsl:attribute></xsl:if>
      <xsl:if test="$open or not($lod)">
        <xsl:apply-templates select="$kids"><xsl:with-param name="ajx" select="$ajx"/></xsl:apply-templates>
      </xsl:if>
    </div>
  </xsl:if>
</xsl:template>

<!-- The separator table comes from GetSeparatorHTML (HTMLcode). -->
<xsl:template match="separator">
  <xsl:param name="ajx" select="false()"/>
  <div id="{$crc}_p_{@id}">
    <xsl:call-template name="raw"><xsl:with-param name="t" select="@HTMLcode"/><xsl:with-param name="ajx" select="$ajx"/></xsl:call-template>
  </div>
</xsl:template>

<!-- A class name: the item's CSS_<n> override or <n>, with the prefix. -->
<xsl:template name="cls">
  <xsl:param name="n"/>
  <xsl:value-of select="$ccp"/>
  <xsl:choose>
    <xsl:when test="@*[name()=concat('CSS_',$n)]!=''"><xsl:value-of select="@*[name()=concat('CSS_',$n)]"/></xsl:when>
    <xsl:otherwise><xsl:value-of select="$n"/></xsl:otherwise>
  </xsl:choose>
</xsl:template>

<!-- Markup held in a text (titles from templates, separators): written as it is; for the callback
     it goes in a tvraw element, which the encoder writes unescaped. -->
<xsl:template name="raw">
  <xsl:param name="t"/>
  <xsl:param name="ajx"/>
  <xsl:choose>
    <xsl:when test="$ajx"><tvraw><xsl:value-of select="$t"/></tvraw></xsl:when>
    <xsl:otherwise><xsl:value-of select="$t" disable-output-escaping="yes"/></xsl:otherwise>
  </xsl:choose>
</xsl:template>

<!-- Encoder of the callback fragment. -->
<xsl:template match="*" mode="enc">
  <xsl:choose>
    <xsl:when test="name()='tvraw'">
      <xsl:call-template name="brk"><xsl:with-param name="t" select="."/><xsl:with-param name="doe" select="true()"/><xsl:with-param name="tags" select="true()"/></xsl:call-template>
    </xsl:when>
    <xsl:otherwise>
      <xsl:value-of select="concat('[',name())"/>
      <xsl:for-each select="@*">
        <xsl:value-of select="concat(' ',name(),'=&quot;')"/>
        <xsl:call-template name="brk"><xsl:with-param name="doe" select="true()"/><xsl:with-param name="t">
          <xsl:call-template name="rep"><xsl:with-param name="a" select="'&quot;'"/><xsl:with-param name="b" select="'&amp;quot;'"/><xsl:with-param name="t">
            <xsl:call-template name="rep"><xsl:with-param name="a" select="'&lt;'"/><xsl:with-param name="b" select="'&amp;lt;'"/><xsl:with-param name="t">
              <xsl:call-template name="rep"><xsl:with-param name="t" select="."/><xsl:with-param name="a" select="'&amp;'"/><xsl:with-param name="b" select="'&amp;amp;'"/></xsl:call-template>
            </xsl:with-param></xsl:call-template>
          </xsl:with-param></xsl:call-template>
        </xsl:with-param></xsl:call-template>
        <xsl:value-of select="'&quot;'"/>
      </xsl:for-each>
      <xsl:value-of select="']'"/>
      <xsl:if test="name()!='img'">
        <xsl:apply-templates mode="enc"/>
        <xsl:value-of select="concat('[/',name(),']')"/>
      </xsl:if>
    </xsl:otherwise>
  </xsl:choose>
</xsl:template>

<xsl:template match="text()" mode="enc">
  <xsl:call-template name="brk"><xsl:with-param name="t" select="."/></xsl:call-template>
</xsl:template>

<!-- Doubles the brackets of a text; tags: then < > become [ ]; doe: written unescaped. -->
<xsl:template name="brk">
  <xsl:param name="t"/>
  <xsl:param name="doe" select="false()"/>
  <xsl:param name="tags" select="false()"/>
  <xsl:variable name="v">
    <xsl:call-template name="rep"><xsl:with-param name="a" select="']'"/><xsl:with-param name="b" select="']]'"/><xsl:with-param name="t">
      <xsl:call-template name="rep"><xsl:with-param name="t" select="$t"/><xsl:with-param name="a" select="'['"/><xsl:with-param name="b" select="'[['"/></xsl:call-template>
    </xsl:with-param></xsl:call-template>
  </xsl:variable>
  <xsl:variable name="w">
    <xsl:choose>
      <xsl:when test="$tags">
        <xsl:call-template name="rep"><xsl:with-param name="a" select="'&gt;'"/><xsl:with-param name="b" select="']'"/><xsl:with-param name="t">
          <xsl:call-template name="rep"><xsl:with-param name="t" select="$v"/><xsl:with-param name="a" select="'&lt;'"/><xsl:with-param name="b" select="'['"/></xsl:call-template>
        </xsl:with-param></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$v"/></xsl:otherwise>
    </xsl:choose>
  </xsl:variable>
  <xsl:choose>
    <xsl:when test="$doe"><xsl:value-of select="$w" disable-output-escaping="yes"/></xsl:when>
    <xsl:otherwise><xsl:value-of select="$w"/></xsl:otherwise>
  </xsl:choose>
</xsl:template>

<xsl:template name="rep">
  <xsl:param name="t"/>
  <xsl:param name="a"/>
  <xsl:param name="b"/>
  <xsl:choose>
    <xsl:when test="contains($t,$a)">
      <xsl:value-of select="concat(substring-before($t,$a),$b)"/>
      <xsl:call-template name="rep"><xsl:with-param name="t" select="substring-after($t,$a)"/><xsl:with-param name="a" select="$a"/><xsl:with-param name="b" select="$b"/></xsl:call-template>
    </xsl:when>
    <xsl:otherwise><xsl:value-of select="$t"/></xsl:otherwise>
  </xsl:choose>
</xsl:template>

</xsl:stylesheet>
