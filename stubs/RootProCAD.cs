// Stand-in for RootPro CAD's add-in API: the host program can't be had here and is not rebuilt.
// It holds only the members that the add-ins call, and the host's side that example/ and the tests drive.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace RootPro.RootProCAD
{
	public abstract class ApplicationEntryPoint : IEntryPoint
	{
		// The host hands both in before it starts the add-in.
		public Document ActiveDocument { get; set; }

		public Command.CommandManager CommandManager { get; set; }

		protected virtual void FinishInitialization()
		{
		}

		protected virtual void OnShutdown()
		{
		}

		protected abstract string PrimaryCookie { get; }

		void IEntryPoint.FinishInitialization()
		{
			FinishInitialization();
		}

		void IEntryPoint.OnShutdown()
		{
			OnShutdown();
		}
	}

	public class Document
	{
		public List<Drawing> Drawings { get; } = new List<Drawing>();

		public UndoManager UndoManager { get; } = new UndoManager();
	}

	// The host makes the changes between these calls one undo step; this stand-in keeps no undo history.
	public class UndoManager
	{
		public void BeginUndoUnit()
		{
		}

		public void EndUndoUnit()
		{
		}
	}

	public class Drawing
	{
		public ShapeCollection Shapes { get; } = new ShapeCollection();
	}

	public class ShapeCollection : List<Shape>
	{
		// null gives the first shape, the last gives null.
		public Shape GetNextShape(Shape previous)
		{
			int index = previous == null ? 0 : IndexOf(previous) + 1;
			return index < Count ? this[index] : null;
		}
	}

	public interface Shape
	{
	}

	public interface LineShape : Shape
	{
		double Length { get; }
	}

	public interface PolylineShape : Shape
	{
		double Length { get; }
	}

	public interface CircleShape : Shape
	{
		double Radius { get; }
	}

	public interface ArcShape : Shape
	{
		double Radius { get; }
	}

	public interface EllipseShape : Shape
	{
		double MajorRadius { get; }
	}

	public interface EllipseArcShape : Shape
	{
		double MajorRadius { get; }
	}

	public class PolylineShapeClass : PolylineShape
	{
		private readonly double[] points;

		// x1, y1, x2, y2, ...
		public PolylineShapeClass(params double[] points)
		{
			this.points = points;
		}

		public double Length
		{
			get
			{
				double length = 0;
				for (int i = 2; i + 1 < points.Length; i += 2)
				{
					length += Math.Sqrt(Math.Pow(points[i] - points[i - 2], 2) + Math.Pow(points[i + 1] - points[i - 1], 2));
				}
				return length;
			}
		}
	}

	public class LineShapeClass : LineShape
	{
		private readonly PolylineShapeClass segment;

		public LineShapeClass(double x1, double y1, double x2, double y2)
		{
			segment = new PolylineShapeClass(x1, y1, x2, y2);
		}

		public double Length => segment.Length;
	}

	public class CircleShapeClass : CircleShape
	{
		public CircleShapeClass(double radius)
		{
			Radius = radius;
		}

		public double Radius { get; }
	}

	public class ArcShapeClass : ArcShape
	{
		public ArcShapeClass(double radius)
		{
			Radius = radius;
		}

		public double Radius { get; }
	}

	public class EllipseShapeClass : EllipseShape
	{
		public EllipseShapeClass(double majorRadius)
		{
			MajorRadius = majorRadius;
		}

		public double MajorRadius { get; }
	}

	public class EllipseArcShapeClass : EllipseArcShape
	{
		public EllipseArcShapeClass(double majorRadius)
		{
			MajorRadius = majorRadius;
		}

		public double MajorRadius { get; }
	}
}
