/*
 * Describes sample layouts as grids of positions, where each position holds a sample type id and a
 * group. A Layout has a fixed width and height and a list of Containers, and every container must
 * list exactly width times height positions. A RackLayout holds one flat list instead, and its
 * height comes from that list's count. BaseLayout indexes the sample types by id and builds
 * position id strings on first use. Each Container groups its positions once when built, so later
 * queries are dictionary reads; type id UnusedType marks an empty position everywhere.
 */
namespace NormeRex.Data.Layout
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using NormeRex.Data.Xml;

	public class LayoutDetails
	{
		/// <summary>
		/// Type id that marks an empty position; every IsUsed property and BaseLayout's used-type
		/// list compare against it.
		/// </summary>
		public static readonly int UnusedType = 1;

		/// <summary>
		/// Keeps the sample types and size but replaces all containers with one container of unused
		/// samples in group 0; a 12 by 8 layout gets 96 such positions.
		/// </summary>
		public static Layout GetLayoutWithWhiteSamples(Layout layout)
		{
			var sampleTypes = layout.SampleTypes;
			var width = layout.Width;
			var height = layout.Height;

			// Exactly Width*Height entries, so the Layout constructor's position-count check
			// passes.
			var containers =
				new List<Container>
				{
					new Container(
						Enumerable.Repeat(
							new SampleInfo(UnusedType, 0),
							layout.Width * layout.Height))
				};

			return new Layout(sampleTypes, width, height, containers);
		}

		[Serializable]
		public struct SampleInfo : IEquatable<SampleInfo>, ISampleInfo
		{
			/// <summary>
			/// Null means no factor was given; Factor then reads 0 and FactorSpecified reads false.
			/// </summary>
			private readonly int? _factor;

			public SampleInfo(int typeId, int group, int? factor = null)
			{
				TypeId = typeId;
				Group = group;
				_factor = factor;
			}

			public SampleInfo(UserLayoutTypeSingleLayoutLightLayoutPos position)
			{
				TypeId = position.TypeId;
				Group = position.Group;
				// The factor is kept only when the XML position flags it as present.
				_factor = position.FactorSpecified ? position.Factor : null;
			}

			public SampleInfo(UserLayoutTypeLayoutPositionsLayoutPos position)
			{
				TypeId = position.TypeId;
				Group = position.Group;
				_factor = position.FactorSpecified ? position.Factor : null;
			}

			public int TypeId { get; }
			public int Group { get; }
			public int Factor => _factor.GetValueOrDefault();
			public bool FactorSpecified => _factor.HasValue;
			public bool IsUsed => TypeId != UnusedType;

			public override string ToString()
			{
				return $"{TypeId};{Group}";
			}

			public override int GetHashCode()
			{
				// Factor is ignored here and in Equals, so samples differing only in factor share
				// one key in Container's lookups. Type 3, group 2 hashes to 3<<8 + 2 = 770.
				return (TypeId << 8) + Group;
			}

			public override bool Equals(object obj)
			{
				return obj is SampleInfo info
					? Equals(info)
					: false;
			}

			public bool Equals(SampleInfo other)
			{
				return TypeId.Equals(other.TypeId) &&
					   Group.Equals(other.Group);
			}
		}

		/// <summary>
		/// Pairs a sample with its position index; IsUsed uses the same unused check as the sample
		/// itself.
		/// </summary>
		[Serializable]
		public struct IndexedPosition
		{
			private readonly uint _index;
			private readonly SampleInfo _sample;

			public IndexedPosition(uint index, SampleInfo sample)
			{
				_index = index;
				_sample = sample;
			}

			public uint Index => _index;

			public int TypeId => _sample.TypeId;

			public int Group => _sample.Group;

			public bool IsUsed => _sample.TypeId != UnusedType;
		}

		[Serializable]
		public struct RackSampleInfo : IEquatable<RackSampleInfo>, ISampleInfo
		{
			public RackSampleInfo(int typeId, int group, bool isDynamic)
			{
				TypeId = typeId;
				Group = group;
				IsDynamic = isDynamic;
			}

			public int TypeId { get; }
			public int Group { get; }
			public bool IsDynamic { get; }
			public bool IsUsed => TypeId != UnusedType;

			public override string ToString()
			{
				return $"{TypeId};{Group}";
			}

			public bool Equals(RackSampleInfo other)
			{
				return TypeId.Equals(other.TypeId) &&
					   Group.Equals(other.Group) &&
					   IsDynamic.Equals(other.IsDynamic);
			}

			public override bool Equals(object obj)
			{
				return obj is RackSampleInfo
					? Equals((RackSampleInfo)obj)
					: false;
			}

			public override int GetHashCode()
			{
				// Type shifted 9 bits, group shifted 1, dynamic flag in the low bit: type 2, group
				// 3, dynamic gives 1024 + 6 + 1 = 1031.
				return (TypeId << 9) + (Group << 1) + (IsDynamic ? 1 : 0);
			}
		}

		/// <summary>
		/// Positions and lookups are fixed at construction; only the two curve settings can change
		/// later, and both Copy methods carry them over.
		/// </summary>
		public class Container : MarshalByRefObject
		{
			private readonly Dictionary<SampleInfo, int[]> _dictPositions;
			private readonly Dictionary<int, SampleInfo[]> _dictSamples;
			private readonly Dictionary<int, SampleInfo[]> _dictSamplesOrdered;
			private readonly IReadOnlyList<SampleInfo> _positions;

			public Container(IEnumerable<SampleInfo> positions)
			{
				_positions = new List<SampleInfo>(positions);

				// Maps each distinct type/group pair to its ascending position indices: positions
				// [A, B, A] give A -> [0, 2] and B -> [1].
				_dictPositions =
					Positions.Select((smp, index) => new { Sample = smp, Index = index })
						.GroupBy(o => o.Sample)
						.ToDictionary(g => g.Key, g => g.Select(o => o.Index).ToArray());

				// All samples of a type in position order, duplicates kept.
				_dictSamples =
					Positions
						.GroupBy(smp => smp.TypeId)
						.ToDictionary(g => g.Key, g => g.ToArray());

				// The same per-type lists reduced to distinct type/group pairs and sorted by
				// group; since equality ignores factor, Distinct keeps the first sample seen for
				// each pair.
				_dictSamplesOrdered =
					_dictSamples
						.ToDictionary(
							kvp => kvp.Key,
							kvp => kvp.Value
								.Distinct()
								.OrderBy(smp => smp.Group)
								.ToArray());
			}

			private static readonly SampleInfo[] EmptyPositions = Array.Empty<SampleInfo>();

			/// <summary>
			/// Builds a new container from the same positions, so all lookups are rebuilt rather
			/// than shared.
			/// </summary>
			public static Container Copy(Container original)
			{
				return original.Copy(original.Positions);
			}

			public Container Copy(IReadOnlyList<SampleInfo> newPositions)
			{
				return new Container(newPositions)
				{
					UseCurveContainer = UseCurveContainer,
					UseCurveType = UseCurveType,
				};
			}

			public IReadOnlyList<SampleInfo> Positions => _positions;

			public int? UseCurveType { get; set; }
			public int? UseCurveContainer { get; set; }

			/// <summary>
			/// A sample or type not present gives an empty list, not null; the type lookups below
			/// work the same way.
			/// </summary>
			public IReadOnlyList<int> GetPositions(SampleInfo sampleInfo)
			{
				return _dictPositions.TryGetValue(sampleInfo, out var result)
					? result
					: Array.Empty<int>();
			}

			public IReadOnlyList<SampleInfo> GetSamples(int typeId)
			{
				return _dictSamples.TryGetValue(typeId, out var result)
					? result
					: EmptyPositions;
			}

			public IReadOnlyList<SampleInfo> GetOrderedUniqueSamples(int typeId)
			{
				return _dictSamplesOrdered.TryGetValue(typeId, out var result)
					? result
					: EmptyPositions;
			}

			/// <summary>
			/// Counts distinct groups of the type, not positions: three positions in groups 1, 1
			/// and 2 give 2.
			/// </summary>
			public int GetSampleCount(int typeId)
			{
				return GetOrderedUniqueSamples(typeId).Count;
			}
		}

		public abstract class BaseLayout : MarshalByRefObject
		{
			private readonly int _width;
			private readonly SampleType[] _sampleTypes;
			private readonly Dictionary<int, SampleType> _dictTypes;
			private readonly int[] _sampleTypeIds;
			private readonly int[] _usedSampleTypeIds;
			private readonly Lazy<string[]> _lazyPositionIds;

			protected BaseLayout(
				SampleType[] sampleTypes,
				int width)
			{
				_sampleTypes = sampleTypes ??
					throw new ArgumentNullException(nameof(sampleTypes));

				// ToDictionary throws if two sample types share an id.
				_dictTypes = sampleTypes.ToDictionary(sampleType => sampleType.Id);
				_sampleTypeIds = TypesDictionary.Keys.ToArray();
				// Leaves out the unused marker even when it appears among the sample types.
				_usedSampleTypeIds = TypesDictionary.Keys.Where(typeId => typeId != UnusedType).ToArray();
				_width = width;

				// Lazy because Height is abstract: Layout sets its height, and RackLayout its
				// positions, only after this base constructor returns, so building the ids here
				// would see no rows.
				_lazyPositionIds = new Lazy<string[]>(() =>
					Enumerable
						.Range(0, Width * Height)
						.Select(i => PositionHelpers.GetPositionId(i, Width))
						.ToArray());
			}

			public int Width => _width;

			public abstract int Height { get; }

			public SampleType[] SampleTypes => _sampleTypes;

			private Dictionary<int, SampleType> TypesDictionary => _dictTypes;
			public IReadOnlyDictionary<int, SampleType> Types => TypesDictionary;
			public abstract int NumPositions { get; }

			public int[] SampleTypeIds => _sampleTypeIds;
			public int[] UsedSampleTypeIds => _usedSampleTypeIds;

			/// <summary>
			/// Returns a positions array indexed position index -> position Id
			/// </summary>
			private string[] PositionIds => _lazyPositionIds.Value;

			/// <summary>
			/// Gets a position Id (i.e 1A1) by its position index [0..NumberOfPositions]
			/// </summary>
			/// <param name="zPositionIndex">Position index [0..NumberOfPositions]</param>
			/// <returns>The position Id</returns>
			public string GetPositionId(int zPositionIndex) => PositionIds[zPositionIndex];
		}

		public class RackLayout : BaseLayout
		{
			private readonly List<RackSampleInfo> _positions;

			public RackLayout(SampleType[] sampleTypes, int width, List<RackSampleInfo> positions) : base(sampleTypes, width)
			{
				_positions = positions;
			}

			public List<RackSampleInfo> Positions => _positions;

			/// <summary>
			/// Rounds up so a partly filled last row counts: 10 positions at width 4 give height 3.
			/// </summary>
			public override int Height => (int)Math.Ceiling(NumPositions / (double)Width);

			public override int NumPositions => Positions.Count;

			/// <summary>
			/// Counts over the whole list on every read.
			/// </summary>
			public int NumPositionWithoutUnused => Positions.Count(smp => smp.TypeId != UnusedType);
		}

		public class Layout : BaseLayout
		{
			private readonly int _height;
			private readonly List<Container> _containers;
			private readonly bool _isMultipleLayout;

			public Layout(
				SampleType[] sampleTypes,
				int width,
				int height,
				IList<Container> containers,
				bool isMultipleLayout = false) : base(sampleTypes, width)
			{
				_height = height;

				// Must run after _height is set, since NumPositions reads Height; any container
				// with the wrong count stops construction.
				if (containers.Any(c => c.Positions.Count != NumPositions))
					throw new ArgumentException($"All containers must have {NumPositions} positions");

				_containers = new List<Container>(containers);
				_isMultipleLayout = isMultipleLayout;
			}

			public override int Height => _height;

			public override int NumPositions => Width * Height;

			public List<Container> Containers => _containers;

			public bool IsMultiple
			{
				// True when flagged as multiple, even with a single container.
				get { return _isMultipleLayout || Containers.Count > 1; }
			}
		}

		/// <summary>
		/// Common read-only view implemented by SampleInfo and RackSampleInfo.
		/// </summary>
		public interface ISampleInfo
		{
			int TypeId { get; }
			int Group { get; }
			bool IsUsed { get; }
		}
	}
}
