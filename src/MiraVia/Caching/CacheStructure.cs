using System;
using System.Windows.Media;

namespace MiraVia.Caching
{
    /// <summary>
    /// Bu stuct heriçhangi bri ölçüm pozisyonu için gerekli Data cacheleme formülasyonunda tutlulmaktadır.
    /// </summary>
    public struct CacheStructure
    {
        #region Fields

        /// <summary>
        /// The fields start at their defaults (false, null, 0) because a struct has no field
        /// initializers here.
        /// </summary>
        private bool isUsed;
        private string typeName;
        private string globalId;
        private Color colour;
        private InherentType inherentType;
        private int populationNum;

        private string sampleName;
        private int replicateNum;

        private int replicatesInGroup;
        private int nextReplicateLayout;
        private int nextReplicatePos;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the sample in position was defined.
        /// </summary>
        public bool IsUsed
        {
            // The setters are internal, so only this assembly writes them; because this is a
            // struct, a caller changes only its own copy.
            get => this.isUsed;
            internal set => this.isUsed = value;
        }

        /// <summary>
        /// Gets the name type of the sample defined in position.
        /// </summary>
        public string TypeName
        {
            get => this.typeName;
            internal set => this.typeName = value;
        }

        /// <summary>
        /// Gets the global id of the sample type.
        /// </summary>
        public string GlobalId
        {
            get => this.globalId;
            internal set => this.globalId = value;
        }

        /// <summary>
        /// Gets the colour of the sample type.
        /// </summary>
        public Color Colour
        {
            get => this.colour;
            internal set => this.colour = value;
        }

        /// <summary>
        /// Gets the inherent type of the sample in position.
        /// </summary>
        public InherentType InherentType
        {
            get => this.inherentType;
            internal set => this.inherentType = value;
        }

        /// <summary>
        /// Gets the type of distribution population number of the sample inside defined group.
        /// </summary>
        public int PopulationNum
        {
            get => this.populationNum;
            internal set => this.populationNum = value;
        }

        /// <summary>
        /// Gets the unique name of the sample defined in position.
        /// </summary>
        public string SampleName
        {
            get => this.sampleName;
            internal set => this.sampleName = value;
        }

        /// <summary>
        /// Gets the next replicate number defined in layout.
        /// Note: RendicaLib layout will not be considered.
        /// Note: Notice that this value is relative to total replicates. Global value references RendicaLib's replicate value.
        /// </summary>
        public int ReplicateNum
        {
            get => this.replicateNum;
            internal set => this.replicateNum = value;
        }

        /// <summary>
        /// Gets the value of replicates in the same group.
        /// </summary>
        public int ReplicatesInGroup
        {
            get => this.replicatesInGroup;
            internal set => this.replicatesInGroup = value;
        }

        /// <summary>
        /// Gets the setting value depending on <see cref="LayoutDefinition.LayoutWriteType"/>.
        /// But clamped to the available Layouts in <see cref="LayoutDefinition"/>.
        /// If global write, so must write to the next layout.
        /// Otherwise it will return -1 defaultly.
        /// </summary>
        public int NextReplicateLayout
        {
            get => this.nextReplicateLayout;
            internal set => this.nextReplicateLayout = value;
        }

        /// <summary>
        /// Gets the setting value depending on <see cref="LayoutDefinition.LayoutWriteType"/>.
        /// Clamped to available positions in singular layout so it does not overflow.
        /// If global write, returns -1 defaultly.
        /// </summary>
        public int NextReplicatePos
        {
            get => this.nextReplicatePos;
            internal set => this.nextReplicatePos = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets an instance created from values provided.
        /// </summary>
        /// <param name="sampleType">Sample type used by the Position.</param>
        /// <param name="position">The position to create for.</param>
        public static CacheStructure GetInstance(SampleType sampleType, LayoutPos position)
        {
            // Both arguments are dereferenced below, so null is rejected up front rather than
            // failing partway through the initializer.
            if (sampleType is null)
            {
                throw new ArgumentNullException(nameof(sampleType));
            }

            if (position is null)
            {
                throw new ArgumentNullException(nameof(position));
            }

            // Only the type-derived fields are set here; ReplicateNum, ReplicatesInGroup,
            // NextReplicateLayout and NextReplicatePos keep the struct default of 0 until
            // ApplyCache fills them.
            CacheStructure casNew = new CacheStructure()
            {
                IsUsed = sampleType.Id == 1 ? false : true,
                TypeName = sampleType.Name,
                GlobalId = sampleType.IdGlobal,
                Colour = sampleType.Colour,
                InherentType = sampleType.InherentType,
                PopulationNum = sampleType.PopulationNum
            };

            // A used position gets the group appended, so TypeName "T" in group 3 gives "T3"; an
            // unused one (type Id 1) takes the type name as is.
            casNew.SampleName = casNew.IsUsed ? casNew.TypeName + position.Group : casNew.TypeName;

            return casNew;
        }

        #endregion
    }
}
