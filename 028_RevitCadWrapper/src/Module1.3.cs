/*
 * Static helpers for MEP elements in a Revit document: a fixed category list, system-name lookup,
 * connector and fitting measurements, a solid fill pattern id, and fitting-type checks.
 * GetConnectorManager is the shared entry point for connectors. TryGetConnectorSizes uses it to
 * pick two end connectors, while TryGetFittingDimensions reads a family instance's connectors
 * directly and passes its results to GetMaxAngleDegrees, which calls GetAngleDegrees once per
 * lateral axis. Lengths and offsets are converted from internal units to millimetres before being
 * returned, so callers get millimetres and degrees.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using pelriVio.Revit.Common;
using pelriVio.Revit.Common.DataStorage;

internal partial class Module1
	{
	/// <summary>
	/// Builds a new list on each call, so callers may change it freely; it holds fourteen
	/// categories in a fixed order.
	/// </summary>
	internal static List<BuiltInCategory> GetTargetCategories()
		{
		List<BuiltInCategory> categories = new List<BuiltInCategory>();
		categories.Add((BuiltInCategory)(-2008123));
		categories.Add((BuiltInCategory)(-2008063));
		categories.Add((BuiltInCategory)(-2008067));
		categories.Add((BuiltInCategory)(-2008198));
		categories.Add((BuiltInCategory)(-2008065));
		categories.Add((BuiltInCategory)(-2008124));
		categories.Add((BuiltInCategory)(-2008068));
		categories.Add((BuiltInCategory)(-2008064));
		categories.Add((BuiltInCategory)(-2008220));
		categories.Add((BuiltInCategory)(-2008122));
		categories.Add((BuiltInCategory)(-2008221));
		categories.Add((BuiltInCategory)(-2008071));
		categories.Add((BuiltInCategory)(-2008070));
		categories.Add((BuiltInCategory)(-2008073));
		return categories;
		}

	/// <summary>
	/// Tries each source in turn and returns the first result: the piping system type, then the
	/// mechanical system type, then the connectors' system types, then a shared parameter on
	/// fabrication parts, else an empty string. Each stage has its own try block, so a failure in
	/// one stage still lets the later stages run.
	/// </summary>
	internal static string GetSystemName(Element element)
		{
		Document document = element.Document;
		try
			{
			Parameter pipingParameter = element.get_Parameter((BuiltInParameter)(-1140334));
			if (pipingParameter != null)
				{
				PipingSystemType pipingType = document.GetElement(pipingParameter.AsElementId()) as PipingSystemType;
				if (pipingType != null)
					{
					return pipingType.Name;
					}
				}
			}
		catch (Exception)
			{
			}
		try
			{
			Parameter ductParameter = element.get_Parameter((BuiltInParameter)(-1140333));
			if (ductParameter != null)
				{
				MechanicalSystemType mechanicalType = document.GetElement(ductParameter.AsElementId()) as MechanicalSystemType;
				if (mechanicalType != null)
					{
					return mechanicalType.Name;
					}
				}
			}
		catch (Exception)
			{
			}
		// Each connector on a system adds its type name plus ";", so connectors on types "A" and
		// "B" give "A;B;". Two connectors on the same type give "A;A;".
		try
			{
			string names = null;
			FamilyInstance instance = element as FamilyInstance;
			if (instance != null && instance.MEPModel != null && instance.MEPModel.ConnectorManager != null)
				{
				foreach (Connector connector in instance.MEPModel.ConnectorManager.Connectors)
					{
					if (connector.MEPSystem == null)
						{
						// A connector with no system is followed to its linked connectors, and the
						// first fabrication part found ends the search with that part's own name,
						// discarding any names already gathered.
						foreach (Connector linked in connector.AllRefs)
							{
							if (linked.Owner != null && linked.Owner.GetType() == typeof(FabricationPart))
								{
								return GetSystemName(linked.Owner);
								}
							}
						}
					else
						{
						Element systemType = document.GetElement(connector.MEPSystem.GetTypeId());
						if (systemType == null)
							{
							continue;
							}
						// A connector whose system type is missing adds nothing; the loop
						// continues with the next connector.
						names = string.Concat(names, string.Concat(systemType.Name, ";"));
						}
					}
				}
			if (names != null)
				{
				return names;
				}
			}
		catch (Exception)
			{
			}
		try
			{
			if (element.GetType() == typeof(FabricationPart))
				{
				string value = null;
				// The shared-parameter value is read from the application's current document,
				// keyed by the element id as text.
				if (SharedParametersManager.TryGetParameterValue(RevitCadWrapper.App.GetDocument(), element.Id.ToString(), "LIN_FABRICATION_SYSTEM", ref value))
					{
					return value;
					}
				}
			}
		catch (Exception)
			{
			}
		return "";
		}

	internal static double RoundToDecimals(ref double value, ref int decimals)
		{
		double factor = Math.Pow(10d, (double)decimals);
		// Adds 0.5 then floors, so halves round upward; the floor applies before the result is
		// divided back by the factor, so with decimals 2 and value 3.456 this gives
		// Floor(346.1) / 100 = 3.46.
		return Math.Floor(value * factor + 0.5) / factor;
		}

	internal static unsafe void ShowNativeMessage(NativeRecord16D* record)
		{
		// The pointer is passed unchanged to GetMessageText, and the resulting text is shown in a
		// WPF message box.
		System.Windows.MessageBox.Show(GetMessageText(record));
		}

	/// <summary>
	/// Returns true only for two parallel end connectors of different sizes, reporting half-width
	/// and half-height of each. The connector refs are cleared only after a connector manager is
	/// found, so earlier false returns leave them as the caller passed them.
	/// </summary>
	internal static bool TryGetConnectorSizes(Element element, ref Connector first, ref Connector second, ref double firstHalfWidth, ref double firstHalfHeight, ref double secondHalfWidth, ref double secondHalfHeight)
		{
		if (element == null)
			{
			return false;
			}
		ConnectorManager manager = GetConnectorManager(element);
		if (manager == null)
			{
			return false;
			}
		first = null;
		second = null;
		// Takes the first two End connectors in enumeration order and ignores the rest.
		foreach (Connector connector in manager.Connectors)
			{
			if (connector != null && connector.ConnectorType == ConnectorType.End)
				{
				if (first == null)
					{
					first = connector;
					}
				else
					{
					second = connector;
					break;
					}
				}
			}
		if (first == null || second == null)
			{
			return false;
			}
		// Orders the pair so that a non-round profile comes before a round one, and rectangular
		// before oval. Between two rectangles the wider one comes first, with height breaking a
		// tie: widths 0.5 and 0.8 swap so the 0.8 one is first.
		if (first.Shape == ConnectorProfileType.Round && second.Shape != ConnectorProfileType.Round
			|| first.Shape == ConnectorProfileType.Oval && second.Shape == ConnectorProfileType.Rectangular
			|| first.Shape == ConnectorProfileType.Rectangular && second.Shape == ConnectorProfileType.Rectangular
				&& (first.Width < second.Width || first.Width == second.Width && first.Height < second.Height))
			{
			Connector swap = first;
			first = second;
			second = swap;
			}
		double dot = first.CoordinateSystem.BasisZ.DotProduct(second.CoordinateSystem.BasisZ);
		// An exact comparison, so only axes that are exactly parallel or exactly opposite pass.
		if (Math.Abs(dot) != 1d)
			{
			return false;
			}
		// A round connector reports its radius as both half sizes.
		if (first.Shape == ConnectorProfileType.Round)
			{
			firstHalfWidth = first.Radius;
			firstHalfHeight = first.Radius;
			}
		else
			{
			firstHalfWidth = first.Width * 0.5;
			firstHalfHeight = first.Height * 0.5;
			}
		if (second.Shape == ConnectorProfileType.Round)
			{
			secondHalfWidth = second.Radius;
			secondHalfHeight = second.Radius;
			}
		else
			{
			secondHalfWidth = second.Width * 0.5;
			secondHalfHeight = second.Height * 0.5;
			}
		// Equal sizes on both ends mean no size change, so the pair is rejected.
		if (firstHalfWidth == secondHalfWidth && firstHalfHeight == secondHalfHeight)
			{
			return false;
			}
		return true;
		}

	/// <summary>
	/// Writes nothing when any point or vector argument is null. The vector ref is filled only when
	/// the caller passes null, so a supplied vector is kept.
	/// </summary>
	internal static void ComputeElbowOffset(XYZ start, XYZ origin, XYZ direction, XYZ firstNormal, XYZ secondNormal, double length, ref double offset, ref XYZ vector)
		{
		if (start != null && origin != null && direction != null && firstNormal != null && secondNormal != null)
			{
			double sign = 1d;
			XYZ intersection = SimplePelrivioAlgebra.GetIntersectionLineWithPlane(start, firstNormal, origin, firstNormal);
			if (vector == null)
				{
				vector = intersection - origin;
				}
			XYZ delta = SimplePelrivioAlgebra.GetIntersectionLineWithPlane(start, secondNormal, intersection, secondNormal) - start;
			// If the measured delta points opposite to the given direction, its length is added
			// instead of subtracted. With length 10 and a delta of length 3 the offset is 7, or 13
			// when the delta is reversed.
			if (delta.Normalize().IsAlmostEqualTo(direction.Negate()))
				{
				sign = -1d;
				}
			offset = length - delta.GetLength() * sign;
			}
		}

	internal static bool TryGetFittingDimensions(FamilyInstance instance, ref Connector first, ref Connector second, ref double length, ref double offset, ref double angle)
		{
		// The connector refs are overwritten even on the false paths that follow.
		if (instance == null || instance.MEPModel == null || instance.MEPModel.ConnectorManager == null || instance.MEPModel.ConnectorManager.Connectors == null)
			{
			return false;
			}
		first = null;
		second = null;
		foreach (Connector connector in instance.MEPModel.ConnectorManager.Connectors)
			{
			if (connector != null && connector.ConnectorType == ConnectorType.End)
				{
				if (first == null)
					{
					first = connector;
					}
				else
					{
					second = connector;
					break;
					}
				}
			}
		if (first == null || second == null)
			{
			return false;
			}
		double dot = first.CoordinateSystem.BasisZ.DotProduct(second.CoordinateSystem.BasisZ);
		if (Math.Abs(dot) != 1d)
			{
			return false;
			}
		XYZ intersection = SimplePelrivioAlgebra.GetIntersectionLineWithPlane(first.Origin, first.CoordinateSystem.BasisZ, second.Origin, second.CoordinateSystem.BasisZ);
		if (intersection == null)
			{
			return false;
			}
		if (intersection.IsAlmostEqualTo(first.Origin))
			{
			return false;
			}
		// The axial length is measured along the first connector's Z axis and converted to
		// millimetres.
		length = Math.Abs(first.CoordinateSystem.BasisZ.DotProduct(second.Origin - first.Origin));
		length = UnitUtils.ConvertFromInternalUnits(length, UnitTypeId.Millimeters);
		double offsetX = first.CoordinateSystem.BasisX.DotProduct(second.Origin - first.Origin);
		double offsetY = first.CoordinateSystem.BasisY.DotProduct(second.Origin - first.Origin);
		// Lateral offsets are floored at tenths of internal units. An offset on both the X and Y
		// axes rejects the fitting, so only a shift along one axis is measured.
		double roundedX = Math.Floor(Math.Abs(offsetX) * 10d);
		if (roundedX != 0d && Math.Floor(Math.Abs(offsetY) * 10d) != 0d)
			{
			return false;
			}
		// A nonzero X offset selects widths; otherwise heights are used along with the Y offset.
		bool horizontal = roundedX > 0d;
		double firstSize;
		if (first.Shape == ConnectorProfileType.Round)
			{
			firstSize = first.Radius;
			}
		else
			{
			firstSize = horizontal ? first.Width * 0.5 : first.Height * 0.5;
			}
		double secondSize;
		if (second.Shape == ConnectorProfileType.Round)
			{
			secondSize = second.Radius;
			}
		else
			{
			secondSize = horizontal ? second.Width * 0.5 : second.Height * 0.5;
			}
		double shift = horizontal ? offsetX : offsetY;
		// Half of the first size, minus the lateral shift, minus half of the second size,
		// converted to millimetres.
		offset = firstSize - shift - secondSize;
		offset = UnitUtils.ConvertFromInternalUnits(offset, UnitTypeId.Millimeters);
		// The length passed here is already in millimetres, which matches the millimetre distance
		// computed in GetAngleDegrees.
		angle = GetMaxAngleDegrees(length, first.Origin, intersection, first.CoordinateSystem.BasisX, first.CoordinateSystem.BasisY);
		return true;
		}

	/// <summary>
	/// -1 signals a null argument. Otherwise returns the larger of the two per-axis angles.
	/// </summary>
	internal static double GetMaxAngleDegrees(double length, XYZ origin, XYZ target, XYZ firstAxis, XYZ secondAxis)
		{
		if (origin != null && target != null && firstAxis != null && secondAxis != null)
			{
			double firstAngle = GetAngleDegrees(length, origin, target, firstAxis);
			double secondAngle = GetAngleDegrees(length, origin, target, secondAxis);
			return Math.Max(firstAngle, secondAngle);
			}
		return -1d;
		}

	/// <summary>
	/// Returns atan(distance / length) in degrees, with both values in millimetres. A distance of
	/// 50 over a length of 100 gives about 26.57. A zero length with a positive distance divides to
	/// infinity and gives 90.
	/// </summary>
	internal static double GetAngleDegrees(double length, XYZ origin, XYZ target, XYZ axis)
		{
		if (origin != null && target != null && axis != null)
			{
			XYZ intersection = SimplePelrivioAlgebra.GetIntersectionLineWithPlane(origin, axis, target, axis);
			if (intersection == null)
				{
				return -1d;
				}
			double distance = (intersection - origin).GetLength();
			distance = UnitUtils.ConvertFromInternalUnits(distance, UnitTypeId.Millimeters);
			return Math.Abs(Math.Atan(distance / length)) * 180d / Math.PI;
			}
		return -1d;
		}

	internal static ElementId GetSolidFillPatternId()
		{
		// Returns null when there is no active UI document or document.
		UIDocument uiDocument = RevitCadWrapper.App.m_uiApp.ActiveUIDocument;
		if (uiDocument == null)
			{
			return null;
			}
		Document document = uiDocument.Document;
		if (document == null)
			{
			return null;
			}
		FilteredElementCollector collector = new FilteredElementCollector(document);
		collector.OfClass(typeof(FillPatternElement));
		// Returns the first solid fill pattern in collector order.
		foreach (FillPatternElement pattern in collector)
			{
			if (pattern.GetFillPattern().IsSolidFill)
				{
				return pattern.Id;
				}
			}
		// With no solid pattern in the document, the application's graphics override is
		// initialised with magenta, and the pattern id held in those override settings is
		// returned.
		RevitCadWrapper.App.InitShowElementsGrOverride(new Color(255, 0, 255));
		return RevitCadWrapper.App.overrideGrSettings_.SurfaceForegroundPatternId;
		}

	internal static ConnectorManager GetConnectorManager(Element element)
		{
		if (element == null)
			{
			return null;
			}
		// Checks the exact runtime type, so subclasses of FamilyInstance or FabricationPart fall
		// through to the MEPCurve cast.
		if (element.GetType() == typeof(FamilyInstance))
			{
			FamilyInstance instance = element as FamilyInstance;
			if (instance == null)
				{
				return null;
				}
			MEPModel model = instance.MEPModel;
			if (model == null)
				{
				return null;
				}
			return model.ConnectorManager;
			}
		if (element.GetType() == typeof(FabricationPart))
			{
			return ((FabricationPart)element).ConnectorManager;
			}
		try
			{
			// The direct cast throws for any element that is not an MEPCurve; the catch turns that
			// into a null result.
			MEPCurve curve = (MEPCurve)element;
			if (curve != null)
				{
				return curve.ConnectorManager;
				}
			}
		catch (Exception)
			{
			}
		return null;
		}

	internal static bool IsPartType5Fitting(Element element)
		{
		if (element == null)
			{
			return false;
			}
		// Only plain family instances whose MEP model is a mechanical fitting are checked;
		// fabrication parts always give false.
		if (element.GetType() != typeof(FabricationPart) && element.GetType() == typeof(FamilyInstance))
			{
			MechanicalFitting fitting = (element as FamilyInstance).MEPModel as MechanicalFitting;
			if (fitting != null)
				{
				return fitting.PartType == (PartType)5;
				}
			}
		return false;
		}

	internal static bool IsPartType6Fitting(Element element)
		{
		if (element == null)
			{
			return false;
			}
		if (element.GetType() != typeof(FabricationPart) && element.GetType() == typeof(FamilyInstance))
			{
			MechanicalFitting fitting = (element as FamilyInstance).MEPModel as MechanicalFitting;
			if (fitting != null)
				{
				return fitting.PartType == (PartType)6;
				}
			}
		return false;
		}

	internal static bool IsPartType8Fitting(Element element)
		{
		if (element == null)
			{
			return false;
			}
		// A fabrication part is judged by its item code instead of a part type.
		if (element.GetType() == typeof(FabricationPart))
			{
			return IsFabricationItemCodeValid(element as FabricationPart);
			}
		if (element.GetType() == typeof(FamilyInstance))
			{
			MechanicalFitting fitting = (element as FamilyInstance).MEPModel as MechanicalFitting;
			if (fitting != null)
				{
				return fitting.PartType == (PartType)8;
				}
			}
		return false;
		}
	}
