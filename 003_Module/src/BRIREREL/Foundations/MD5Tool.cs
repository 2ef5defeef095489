namespace BRIREREL.Foundations
{
    /// <summary>
    /// The MD5 of a text under the name the project files use; it is Base.TOOL's FilesHelper.md5.
    /// </summary>
    public static class MD5Tool
    {
        /// <summary>The MD5 of the text's UTF-8 bytes as 32 lower-case hex digits.</summary>
        public static string md5String(string text)
        {
            return global::Base.TOOL.FilesHelper.md5(text);
        }
    }
}
