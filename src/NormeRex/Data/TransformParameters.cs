/*
 * Declares the records that describe transform parameters. ParamEntryDetails is immutable: its
 * constructor fills readonly fields once, and only getters expose them. ParamLayoutDetails is a
 * mutable property bag that shares the Id, TransNum and IsReadOnly members. Both implement
 * ITransformParameterHeader, so code can handle either one through that interface.
 * ParamTableSequence is a separate bag of numeric settings and implements no interface.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    public class ParamEntryDetails : ITransformParameterHeader
    {
        private readonly string id;
        private readonly string nameTitle;
        /// <summary>
        /// This is nullable, so an entry may have no transform number at all.
        /// </summary>
        private readonly byte? transNum;
        private readonly double data;
        private readonly bool isReadOnly;
        private readonly string mtaXPath;

        public ParamEntryDetails(string id, string nameTitle, byte? transNum, double data, bool isReadOnly, string mtaXPath)
        {
            this.id = id;
            this.nameTitle = nameTitle;
            this.transNum = transNum;
            this.data = data;
            this.isReadOnly = isReadOnly;
            this.mtaXPath = mtaXPath;
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public string NameTitle
        {
            get
            {
                return nameTitle;
            }
        }

        public byte? TransNum
        {
            get
            {
                return transNum;
            }
        }

        public double Data
        {
            get
            {
                return data;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
        }

        public string MtaXPath
        {
            get
            {
                return mtaXPath;
            }
        }
    }

    public class ParamLayoutDetails : ITransformParameterHeader
    {
        public ParamLayoutDetails()
        {
        }

        public string Id
        {
            get;
            set;
        }

        public byte? TransNum
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// DefaultValue and DefaultValues are separate strings; nothing here links one to the other
        /// or parses either of them.
        /// </summary>
        public string DefaultValue
        {
            get;
            set;
        }

        public string DefaultValues
        {
            get;
            set;
        }

        /// <summary>
        /// The type assaySectionParamLayoutMode comes from the NormeRex.Data.Xml namespace, which
        /// is the reason for the import at the top of the file.
        /// </summary>
        public assaySectionParamLayoutMode Mode
        {
            get;
            set;
        }

        public string EditableTypes
        {
            get;
            set;
        }

        public bool IsReadOnly
        {
            get;
            set;
        }
    }

    public class ParamTableSequence
    {
        /// <summary>
        /// Each property keeps its default of null or 0 until it is set.
        /// </summary>
        public ParamTableSequence()
        {
        }

        public string NameBase
        {
            get;
            set;
        }

        public double DataBase
        {
            get;
            set;
        }

        public double Factor
        {
            get;
            set;
        }

        public double Increment
        {
            get;
            set;
        }

        public double Divisor
        {
            get;
            set;
        }
    }
}
