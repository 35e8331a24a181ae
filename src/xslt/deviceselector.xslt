<?xml version="1.0" encoding="utf-8"?>
<!-- デバイス選択の1行: UUIDを値にしたラジオボタンとデバイス名、タグ、日時 -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="utf-8"/>

	<xsl:template match="/Root">
		<tr>
			<td class="t_line07">
				<input type="radio" name="SelectedDevice" value="{UUID}"/>
				<xsl:value-of select="DeviceName"/>
			</td>
			<td class="t_line01"><xsl:value-of select="Tag"/></td>
			<td class="t_line01"><xsl:value-of select="Date"/></td>
		</tr>
	</xsl:template>
</xsl:stylesheet>
