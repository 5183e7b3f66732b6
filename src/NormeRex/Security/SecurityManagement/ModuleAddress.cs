namespace NormeRex.Security.SecurityManagement
{
	/// <summary>
	/// Both fields are readonly, so an address never changes after construction; a default instance
	/// has both names null, as no constructor check is made.
	/// </summary>
	public struct ModuleAddress
	{
		#region Fields
		private readonly string m_AssemblyName;
		
		private readonly string m_ClassName;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ModuleAddress"/> struct.
		/// </summary>
		/// <param name="assemblyName">Name of the assembly.</param>
		/// <param name="className">Name of the class.</param>
		public ModuleAddress(string assemblyName, string className)
		{
			// No validation is done here, so null or empty names pass through unchanged.
			m_AssemblyName = assemblyName;
			m_ClassName = className;
		}

		#region Properties
		/// <summary>
		/// Gets the name of the assembly.
		/// </summary>
		/// <value>The name of the assembly.</value>
		public string AssemblyName
		{
			get { return m_AssemblyName; }
		}
		
		/// <summary>
		/// Gets the name of the class.
		/// </summary>
		/// <value>The name of the class.</value>
		public string ClassName
		{
			get { return m_ClassName; }
		}
		#endregion
	}
}
