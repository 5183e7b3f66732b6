namespace SecurityManagementLibrary
{
    /// <summary>
    /// Struct to hold the information that needs to be kept about the modules added
    /// to the application.
    /// </summary>
    public struct ModuleAddress
    {
        /// <summary>
        /// Readonly fields keep the value fixed once built, but default(ModuleAddress) holds null
        /// for both names.
        /// </summary>
        private readonly string _assemblyName;
        public string AssemblyName
        {
            get { return _assemblyName; }
        }

        private readonly string _className;
        public string ClassName
        {
            get { return _className; }
        }

        /// <summary>
        /// Neither name is checked, so null or empty values are stored exactly as passed.
        /// </summary>
        public ModuleAddress(string assemblyName, string className)
        {
            _assemblyName = assemblyName;
            _className = className;
        }
    }
}
