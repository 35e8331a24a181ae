<?xml version="1.0" encoding="utf-8"?>
<!-- デバイス一覧の1行: 照合結果、デバイス名、タグ、日時、チェックリストの結果（show が true の場合） -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="html" encoding="utf-8"/>
	<xsl:param name="uuid"/>
	<xsl:param name="ball"/>
	<xsl:param name="islink"/>
	<xsl:param name="show"/>
	<xsl:param name="ball2"/>
	<xsl:param name="islink2"/>
	<xsl:param name="key"/>
	<xsl:param name="duplicate"/>
	<xsl:param name="inlist"/>

	<xsl:template match="/Root">
		<tr>
			<td class="ball">
				<xsl:call-template name="icon">
					<xsl:with-param name="src" select="$ball"/>
					<xsl:with-param name="link" select="$islink"/>
				</xsl:call-template>
			</td>
			<td><xsl:value-of select="DeviceName"/></td>
			<td><xsl:value-of select="Tag"/></td>
			<td><xsl:value-of select="Date"/></td>
			<xsl:if test="$show = 'true'">
				<td class="list">
					<xsl:call-template name="icon">
						<xsl:with-param name="src" select="$ball2"/>
						<xsl:with-param name="link" select="$islink2"/>
					</xsl:call-template>
					<xsl:choose>
						<xsl:when test="$inlist = 'false'">
							<span style="color:red">not in list</span>
						</xsl:when>
						<xsl:when test="$duplicate = 'true'">
							<span style="color:red"><xsl:value-of select="$key"/></span>
						</xsl:when>
						<xsl:otherwise>
							<xsl:value-of select="$key"/>
						</xsl:otherwise>
					</xsl:choose>
				</td>
			</xsl:if>
		</tr>
	</xsl:template>

	<!-- アイコン（リンクの場合は照合結果のCSV出力へ） -->
	<xsl:template name="icon">
		<xsl:param name="src"/>
		<xsl:param name="link"/>
		<xsl:choose>
			<xsl:when test="$link = 'true'">
				<a href="ExportOne?SelectedDevice={$uuid}"><img src="{$src}" alt=""/></a>
			</xsl:when>
			<xsl:otherwise>
				<img src="{$src}" alt=""/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>
</xsl:stylesheet>
