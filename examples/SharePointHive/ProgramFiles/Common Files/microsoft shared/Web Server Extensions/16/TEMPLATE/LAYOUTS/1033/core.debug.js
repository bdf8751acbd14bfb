Type.registerNamespace("Strings");
Strings.STS.L_SaveButtonCaption = "Save";
Strings.STS.L_CancelButtonCaption = "Cancel";
Strings.STS.L_CloseButtonCaption = "Close";
