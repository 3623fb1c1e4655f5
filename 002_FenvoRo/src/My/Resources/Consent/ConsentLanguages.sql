-- The languages the web sites offer, the user's own (@selectedLanguageID) first
SELECT DISTINCT Languages.LCID, Languages.Culture, Languages.Description
FROM Languages
JOIN UMSWebGeneralSettings_Xref_Languages ON UMSWebGeneralSettings_Xref_Languages.Languages_LCID = Languages.LCID
ORDER BY CASE WHEN Languages.LCID = @selectedLanguageID THEN 0 ELSE 1 END, Languages.LCID
