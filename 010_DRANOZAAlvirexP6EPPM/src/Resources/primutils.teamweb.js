// Persian override for the P6 Team Member web pages: loads the Persian resource strings.
var PrimUtils = PrimUtils || {};
PrimUtils.language = "fa";
PrimUtils.resourceStringsFile = "TeamWeb_Resource_Strings_fa.json";
