/*
 * Draws a box plate as two models in one group: a solid-colour mesh for the four walls and the
 * bottom, and a separate top quad painted with a VisualBrush of SurfaceVisual, so a WPF visual
 * appears stretched across the top. Changing HideFaces rebuilds the geometry and both materials,
 * while changing SurfaceVisual only replaces the brush. The dimensions and SurfaceColor are read
 * from CubePlate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using WPFPlateControl.Control3D;

namespace PlateControls
{
	class VisualSurfacePlate : CubePlate
	{
		private GeometryModel3D _FaceSquare;
		private GeometryModel3D _SideSquare;
		private Model3DGroup _SquareGroup;

		/// <summary>
		/// Both models are created once and stay in the group; later rebuilds swap only their
		/// Geometry and Material, so Content does not change after construction.
		/// </summary>
		public VisualSurfacePlate()
		{
			_FaceSquare = new GeometryModel3D();
			_SideSquare = new GeometryModel3D();

			_SquareGroup = new Model3DGroup();
			_SquareGroup.Children.Add(_FaceSquare);
			_SquareGroup.Children.Add(_SideSquare);

			Content = _SquareGroup;
		}

		//*---------------------HideFaces---------------------

		public static readonly DependencyProperty HideFacesProperty =
			DependencyProperty.Register("HideFaces", typeof(bool), typeof(VisualSurfacePlate),
			new PropertyMetadata(false, EverythingChanged));

		public bool HideFaces
		{
			get { return (bool)GetValue(HideFacesProperty); }
			set { SetValue(HideFacesProperty, value); }
		}

		//*---------------------SurfaceVisual---------------------

		public static readonly DependencyProperty SurfaceVisualProperty =
			DependencyProperty.Register("SurfaceVisual", typeof(Visual), typeof(VisualSurfacePlate),
			new PropertyMetadata(null, VisualChanged));

		public Visual SurfaceVisual
		{
			get { return (Visual)GetValue(SurfaceVisualProperty); }
			set { SetValue(SurfaceVisualProperty, value); }
		}
		
		/// <summary>
		/// Only the top quad's brush depends on SurfaceVisual, so the geometry is left as it is.
		/// </summary>
		protected static void VisualChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			VisualSurfacePlate cube = (VisualSurfacePlate)obj;
			cube.GenerateOtherMaterial();
		}

		private static void EverythingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			VisualSurfacePlate cube = (VisualSurfacePlate)obj;
			cube.GeneratePositions();
			cube.GenerateMaterial();
			cube.GenerateOtherMaterial();
		}

		/// <summary>
		/// Indices 0-3 are the bottom corners and 4-7 the top ones; positionsSide repeats the top
		/// corners in a mesh of their own, so that quad can carry its own texture coordinates and
		/// material.
		/// </summary>
		protected override void GeneratePositions()
		{
			Point3DCollection positions = new Point3DCollection();
			Point3DCollection positionsSide = new Point3DCollection();
			Int32Collection indices = new Int32Collection();
			Int32Collection indices2 = new Int32Collection();
			PointCollection uvpos = new PointCollection();

			positions.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ));
			positions.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ));
			positions.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ + Length));
			positions.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ + Length));

			positions.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ));
			positions.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ));
			positions.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ + Length));
			positions.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ + Length));

			positionsSide.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ));
			positionsSide.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ));
			positionsSide.Add(new Point3D(FirstPointX + Width, FirstPointY + Height, FirstPointZ + Length));
			positionsSide.Add(new Point3D(FirstPointX, FirstPointY + Height, FirstPointZ + Length));

			// When HideFaces is true, no indices or texture coordinates are added, so both meshes
			// keep their positions but have no triangles and nothing is drawn.
			if (HideFaces == false)
			{
				#region Main Triangles

				// Four walls, then the bottom (2, 3, 0 and 2, 0, 1); the top is left to the second
				// mesh.
				CreateTriangleModel(3, 2, 6, indices);
				CreateTriangleModel(3, 6, 7, indices);

				CreateTriangleModel(2, 1, 5, indices);
				CreateTriangleModel(2, 5, 6, indices);

				CreateTriangleModel(1, 0, 4, indices);
				CreateTriangleModel(1, 4, 5, indices);

				CreateTriangleModel(0, 3, 7, indices);
				CreateTriangleModel(0, 7, 4, indices);

				CreateTriangleModel(2, 3, 0, indices);
				CreateTriangleModel(2, 0, 1, indices);

				#endregion

				#region Side Triangles

				CreateTriangleModel(3, 2, 1, indices2);
				CreateTriangleModel(3, 1, 0, indices2);

				// Maps the visual onto the top quad: (0,0) at the lowest X and Z corner, (1,0)
				// along Width and (0,1) along Length.
				uvpos.Add(new Point(0, 0));
				uvpos.Add(new Point(1, 0));
				uvpos.Add(new Point(1, 1));
				uvpos.Add(new Point(0, 1));

				#endregion
			}

			MeshGeometry3D faceCube = new MeshGeometry3D();
			MeshGeometry3D sideCube = new MeshGeometry3D();

			faceCube.Positions = positions;
			faceCube.TriangleIndices = indices;

			sideCube.Positions = positionsSide;
			sideCube.TriangleIndices = indices2;
			sideCube.TextureCoordinates = uvpos;

			_FaceSquare.Geometry = faceCube;
			_SideSquare.Geometry = sideCube;
		}
		
		protected override void GenerateMaterial()
		{
			// Only the walls and the bottom get SurfaceColor; the top quad keeps its VisualBrush
			// material.
			_FaceSquare.Material = new DiffuseMaterial(new SolidColorBrush(SurfaceColor));
		}
		
		/// <summary>
		/// A new VisualBrush is made on each call, so it shows whatever SurfaceVisual holds at that
		/// moment.
		/// </summary>
		private void GenerateOtherMaterial()
		{
			DiffuseMaterial Material = new DiffuseMaterial();
			Material.Brush = new VisualBrush(SurfaceVisual);

			_SideSquare.Material = Material;
		}
	}
}
