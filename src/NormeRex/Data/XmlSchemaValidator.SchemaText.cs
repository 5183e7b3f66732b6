/*
 * Validates an XML string against an XSD taken from a given string or from a resource embedded in
 * the executing assembly. Validate builds the schema reader through GetXmlReader and passes it to
 * ExecuteValidation. ExecuteValidation reads the whole document through a validating reader and
 * turns any exception into error text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NormeRex.Data
{
	public static partial class XmlSchemaValidator
	{
		/// <summary>
		/// Checks Xml and returns error position/message in case of errors. It also returns 
		/// true in case of success.
		/// </summary>
		/// <param name="SchemaFileName">File name inside the embedded resources</param>
		/// <param name="SchemaContent"></param>
		/// <param name="Document"></param>
		/// <param name="ValidationCorrect"></param>
		/// <param name="ValidationError"></param>
		/// <returns></returns>
		public static bool Validate( string SchemaFileName
								   , string SchemaContent
								   , string Document
								   , out bool ValidationCorrect
								   , out string ValidationError )
		{
			// This runs outside any try block. If building the schema reader fails, for example
			// when the content is null and no resource matches, the exception reaches the caller
			// instead of filling ValidationError.
			XmlReader SchemaReader = GetXmlReader(SchemaFileName,SchemaContent);
			return ExecuteValidation( Document
									, out ValidationCorrect
									, out ValidationError
									, SchemaReader );
		}
		/// <summary>
		/// Validates the given document against the schema read from SchemaReader.
		/// </summary>
		/// <param name="Document"></param>
		/// <param name="ValidationCorrect"></param>
		/// <param name="ValidationError"></param>
		private static bool ExecuteValidation( string Document
											 , out bool ValidationCorrect
											 , out string ValidationError
											 , XmlReader SchemaReader )
		{
			XmlReader[]			SchemaTextReader = new XmlReader[]{SchemaReader};
			Stream				DocumentReader	 = new MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(Document));
			ValidationCorrect = false;
			ValidationError = null;
			bool Success = true;
			XmlValidatingReader Reader = null;
			try
			{
				XmlSchemaCollection XmlSchemaCollection = new XmlSchemaCollection();
				XmlSchema GalSchema = XmlSchemaCollection.Add(null,SchemaTextReader[0]);
				XmlSchemaCollection.Add(GalSchema);
				Reader = new XmlValidatingReader(DocumentReader,XmlNodeType.Element,null);
				Reader.XmlResolver = null;
				Reader.Schemas.Add(XmlSchemaCollection);

				// The loop body is empty because reading every node is what drives validation.
				// With no validation handler attached, the first schema error throws and lands in
				// the catch.
				while(Reader.Read())
				{
				}

				ValidationCorrect = true;
			}
			catch(Exception e)
			{
				ValidationError = e.ToString();
			}
			finally
			{
				if(Reader!=null)
				{
					Reader.Close();
				}
			}
			// Success is true on every path, so callers must read ValidationCorrect to learn the
			// outcome.
			return Success;
		}
		public static bool GetXmlReader(string SchemaFileName,string SchemaContent,out XmlReader Result)
		{
			bool Success = true;
			Result = GetXmlReader(SchemaFileName,SchemaContent);
			return Success;
		}
		private static XmlReader GetXmlReader(string SchemaFileName,string SchemaContent)
		{
			XmlReader Result = null;

			string ContentToUse = SchemaContent;
			// Explicit content takes precedence. The resource named SchemaFileName is looked up
			// only when SchemaContent is null, and the lookup yields null when no such resource
			// exists.
			if( ContentToUse == null )
			{
				Assembly myAssembly = Assembly.GetExecutingAssembly();
				Stream myStream = myAssembly.GetManifestResourceStream(SchemaFileName);
				if (myStream != null)
				{
					ContentToUse = new StreamReader(myStream).ReadToEnd();
				}
			}
			Result = XmlReader.Create(new StringReader(ContentToUse));
			return Result;
		}
	}
}
