// Stand-in for ExcelImporter's [ExcelAsset]: marks a ScriptableObject filled from a spreadsheet (no import happens here).
using System;

[AttributeUsage(AttributeTargets.Class)]
public partial class ExcelAssetAttribute : Attribute
{
}
