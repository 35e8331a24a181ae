<?xml version="1.0" encoding="utf-8"?>
<!-- 設定項目ごとのチェックボックス。rule が Full で始まる項目はチェック済みです。 -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="utf-8"/>

	<xsl:template match="/Root">
		<xsl:for-each select="*[not(*)][not(self::UUID or self::DeviceName or self::Date or self::Tag)]">
			<label>
				<input type="checkbox" name="FullMatch" value="{name()}">
					<xsl:if test="starts-with(@rule, 'Full')">
						<xsl:attribute name="checked">checked</xsl:attribute>
					</xsl:if>
				</input>
				<xsl:value-of select="concat(name(), ': ', .)"/>
			</label>
			<br/>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
