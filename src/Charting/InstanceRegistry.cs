/*
 * Hands out one lazily created instance per type, kept in a shared dictionary keyed by Type. Each
 * getter creates its object on the first call and stores it, then returns the stored object on
 * every later call. Callers therefore share any state those objects hold. Values are stored as
 * ElementRenderer and cast back to the concrete type on the way out.
 */
using System;
using System.Collections.Generic;
namespace Charting {
internal static class InstanceRegistry {
/// <summary>
/// Keys are the concrete types. The dictionary is static, so entries live as long as the process.
/// </summary>
private static Dictionary<Type, ElementRenderer> instances = new Dictionary<Type, ElementRenderer>();
/// <summary>
/// The ContainsKey check before Add keeps exactly one entry per type. The cast is valid because the
/// entry under each key was created as that same type.
/// </summary>
internal static GroupTableWriter GetWorkbookPartProvider() { Type type = typeof(GroupTableWriter); if (!instances.ContainsKey(type)) { instances.Add(type, new GroupTableWriter()); } return (GroupTableWriter)instances[type]; }
internal static ScatterXYChartReader GetSheetPartProvider() { Type type = typeof(ScatterXYChartReader); if (!instances.ContainsKey(type)) { instances.Add(type, new ScatterXYChartReader()); } return (ScatterXYChartReader)instances[type]; }
internal static TextElementConverter GetStylesPartProvider() { Type type = typeof(TextElementConverter); if (!instances.ContainsKey(type)) { instances.Add(type, new TextElementConverter()); } return (TextElementConverter)instances[type]; }
internal static HyperlinkElementConverter GetSharedStringsProvider() { Type type = typeof(HyperlinkElementConverter); if (!instances.ContainsKey(type)) { instances.Add(type, new HyperlinkElementConverter()); } return (HyperlinkElementConverter)instances[type]; }
internal static ImageRenderer GetRelationshipProvider() { Type type = typeof(ImageRenderer); if (!instances.ContainsKey(type)) { instances.Add(type, new ImageRenderer()); } return (ImageRenderer)instances[type]; }
internal static WatermarkElementConverter GetContentTypesProvider() { Type type = typeof(WatermarkElementConverter); if (!instances.ContainsKey(type)) { instances.Add(type, new WatermarkElementConverter()); } return (WatermarkElementConverter)instances[type]; }
}
}
