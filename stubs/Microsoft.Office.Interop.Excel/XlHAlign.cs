// Stand-in for the Excel interop enum XlHAlign (not served by any registry here): the horizontal
// alignments that the export attributes of Luck.Garvetra.DTO name.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Horizontal alignment of a spreadsheet column.
    /// </summary>
    public enum XlHAlign
    {
        xlHAlignLeft = 1,
        xlHAlignCenter = 2
    }
}
