define("sp-strings", [], function () { return { newItem: "New item", upload: "Upload" }; });
