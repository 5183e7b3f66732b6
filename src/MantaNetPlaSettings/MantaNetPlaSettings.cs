namespace MantaNetPlaSettings
{
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
	public partial class MantaNetPlaSettings
	{
		private MantaNetPlaSettingsAcceptance acceptanceField;

		private MantaNetPlaSettingsMethod methodField;

		/// <remarks/>
		public MantaNetPlaSettingsAcceptance Acceptance
		{
			get
			{
				return this.acceptanceField;
			}
			set
			{
				this.acceptanceField = value;
			}
		}

		/// <remarks/>
		public MantaNetPlaSettingsMethod Method
		{
			get
			{
				return this.methodField;
			}
			set
			{
				this.methodField = value;
			}
		}
	}

	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public partial class MantaNetPlaSettingsAcceptance
	{
		
		private double percentageRangeField;

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public double PercentageRange
		{
			get
			{
				return this.percentageRangeField;
			}
			set
			{
				this.percentageRangeField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public partial class MantaNetPlaSettingsMethod
	{
		
		private string constraintAField;
		
		private string constraintDField;
		
		private MantaNetPlaSettingsMethodFit fitField;

		private bool fitFieldSpecified;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ConstraintA
		{
			get
			{
				return this.constraintAField;
			}
			set
			{
				this.constraintAField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ConstraintD
		{
			get
			{
				return this.constraintDField;
			}
			set
			{
				this.constraintDField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public MantaNetPlaSettingsMethodFit Fit
		{
			get
			{
				return this.fitField;
			}
			set
			{
				this.fitField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FitSpecified
		{
			get
			{
				return this.fitFieldSpecified;
			}
			set
			{
				this.fitFieldSpecified = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public enum MantaNetPlaSettingsMethodFit {
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("4PL")]
		Item4PL,
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("5PL")]
		Item5PL,
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("4PLConstrainedA")]
		Item4PLConstrainedA,
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("4PLConstrainedD")]
		Item4PLConstrainedD,
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("4PLConstrainedAD")]
		Item4PLConstrainedAD,
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("5PLConstrainedA")]
		Item5PLConstrainedA,
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("5PLConstrainedD")]
		Item5PLConstrainedD,
		
		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("5PLConstrainedAD")]
		Item5PLConstrainedAD,
	}

}
