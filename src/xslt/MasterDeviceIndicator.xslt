<?xml version="1.0" encoding="utf-8"?>
<!-- マスターまたはデバイスの名前と日時 -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="utf-8"/>

	<xsl:template match="/Root">
		<span class="name"><xsl:value-of select="DeviceName"/></span>
		<span class="date"><xsl:value-of select="Date"/></span>
	</xsl:template>
</xsl:stylesheet>
