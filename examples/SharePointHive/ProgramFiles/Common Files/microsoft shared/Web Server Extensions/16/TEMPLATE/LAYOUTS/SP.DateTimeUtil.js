Type.registerNamespace("SP.DateTimeUtil");
