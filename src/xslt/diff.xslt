<?xml version="1.0" encoding="utf-8"?>
<!-- デバイスをマスター（パラメータ master）と照合します。Diff と UniqueChecker は拡張オブジェクトです。 -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:diff="urn:diff" xmlns:unique="urn:unique" exclude-result-prefixes="diff unique">
	<xsl:output method="xml" encoding="utf-8"/>
	<xsl:param name="master"/>

	<xsl:template match="/Root">
		<xsl:variable name="device" select="."/>
		<Root>
			<xsl:for-each select="*">
				<xsl:variable name="m" select="$master/Root/*[name() = name(current())]"/>
				<xsl:copy>
					<xsl:copy-of select="@*"/>
					<xsl:choose>
						<xsl:when test="$m/@check = 'ArrayCheck'">
							<xsl:copy-of select="diff:ArrayCheck($m, .)"/>
						</xsl:when>
						<xsl:when test="$m/@check = 'ArrayCheckOrder'">
							<xsl:copy-of select="diff:ArrayCheckOrder($m, .)"/>
						</xsl:when>
						<xsl:when test="$m/@check = 'TripleClickCheck'">
							<xsl:copy-of select="diff:TripleClickCheck($m, .)"/>
						</xsl:when>
						<xsl:when test="$m/@check = 'ContainerPosition'">
							<xsl:copy-of select="diff:ContainerPosition($m, .)"/>
						</xsl:when>
						<xsl:when test="$m/@check = 'MatchWithSibling'">
							<xsl:copy-of select="diff:MatchWithSibling($m, .)"/>
						</xsl:when>
						<xsl:when test="$m/@check = 'MatchWithSibling2'">
							<xsl:copy-of select="diff:MatchWithSibling2($m, .)"/>
						</xsl:when>
						<xsl:otherwise>
							<xsl:if test="$m/@rule">
								<xsl:call-template name="expected">
									<xsl:with-param name="m" select="$m"/>
								</xsl:call-template>
								<xsl:attribute name="match">
									<xsl:choose>
										<xsl:when test="starts-with($m/@rule, 'Front')">
											<xsl:value-of select="starts-with(., $m/@compare)"/>
										</xsl:when>
										<xsl:when test="starts-with($m/@rule, 'Rear')">
											<xsl:value-of select="substring(., string-length(.) - string-length($m/@compare) + 1) = $m/@compare"/>
										</xsl:when>
										<xsl:otherwise>
											<xsl:value-of select=". = $m"/>
										</xsl:otherwise>
									</xsl:choose>
								</xsl:attribute>
								<xsl:if test="starts-with($m/@rule, 'Front')">
									<xsl:attribute name="part">front</xsl:attribute>
								</xsl:if>
								<xsl:if test="starts-with($m/@rule, 'Rear')">
									<xsl:attribute name="part">rear</xsl:attribute>
								</xsl:if>
							</xsl:if>
							<xsl:if test="$m/@unique = 'true'">
								<xsl:attribute name="unique">
									<xsl:value-of select="unique:Check($m, .)"/>
								</xsl:attribute>
							</xsl:if>
							<xsl:copy-of select="node()"/>
						</xsl:otherwise>
					</xsl:choose>
				</xsl:copy>
			</xsl:for-each>
			<!-- デバイスに無い照合対象は空で加えます -->
			<xsl:for-each select="$master/Root/*[@rule or @check]">
				<xsl:variable name="name" select="name()"/>
				<xsl:if test="not($device/*[name() = $name])">
					<xsl:element name="{$name}">
						<xsl:call-template name="expected">
							<xsl:with-param name="m" select="."/>
						</xsl:call-template>
						<xsl:attribute name="match">short</xsl:attribute>
					</xsl:element>
				</xsl:if>
			</xsl:for-each>
		</Root>
	</xsl:template>

	<!-- 期待値: FrontMatch と RearMatch は compare、それ以外はマスターの値 -->
	<xsl:template name="expected">
		<xsl:param name="m"/>
		<xsl:attribute name="master">
			<xsl:choose>
				<xsl:when test="$m/@compare">
					<xsl:value-of select="$m/@compare"/>
				</xsl:when>
				<xsl:otherwise>
					<xsl:value-of select="$m"/>
				</xsl:otherwise>
			</xsl:choose>
		</xsl:attribute>
	</xsl:template>
</xsl:stylesheet>
