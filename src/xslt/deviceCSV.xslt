<?xml version="1.0" encoding="utf-8"?>
<!-- 照合結果のCSV: 見出しの値、続いて照合した項目ごとに 項目,デバイス,マスター,一致,一意 -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="text" encoding="utf-8"/>
	<xsl:param name="outputdate"/>
	<xsl:param name="mastername"/>
	<xsl:param name="devicename"/>
	<xsl:param name="modified"/>
	<xsl:param name="created"/>
	<xsl:param name="count"/>

	<xsl:template match="/">
		<xsl:value-of select="concat('出力日時,', $outputdate, '&#10;')"/>
		<xsl:value-of select="concat('マスター,', $mastername, '&#10;')"/>
		<xsl:value-of select="concat('デバイス,', $devicename, '&#10;')"/>
		<xsl:value-of select="concat('マスター更新日時,', $modified, '&#10;')"/>
		<xsl:value-of select="concat('デバイス登録日時,', $created, '&#10;')"/>
		<xsl:value-of select="concat('不一致数,', $count, '&#10;')"/>
		<xsl:text>項目,デバイス,マスター,一致,一意&#10;</xsl:text>
		<xsl:for-each select="//*[@match or @unique]">
			<xsl:value-of select="concat(name(), ',', ., ',', @master, ',', @match, ',', @unique, '&#10;')"/>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
