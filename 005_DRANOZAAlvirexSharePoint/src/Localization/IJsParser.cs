using System.Collections.Generic;



namespace  DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Interface IJsParser
    /// </summary>
    internal  interface IJsParser
    {

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        string Content { get; }

        /// <summary>
        /// Parses the specified content.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns>System.Boolean.</returns>
        bool Parse(string content);

        /// <summary>
        /// Gets the class names.
        /// </summary>
        /// <returns>List&lt;System.String&gt;.</returns>
        List<string> GetClassNames();

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        List<string> GetFieldNames(string className);

        /// <summary>
        /// Sets the value of the field.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldValue">The field value.</param>
        /// <returns>System.Boolean.</returns>
        bool SetFieldValue(string className, string fieldName, string fieldValue);

        /// <summary>
        /// Gets the value of the field.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>System.String.</returns>
        string GetFieldValue(string className, string fieldName);
    }
}
