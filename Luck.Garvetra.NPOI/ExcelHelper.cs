using System.Data;
using System.IO;
using System.Net;
using NPOI.SS.UserModel;

namespace Luck.Garvetra.NPOI
{
    /// <summary>
    /// Reads an uploaded Excel file (a URL on the file storage, or a local path) into a DataTable:
    /// the row at the given index holds the column names, the rows below it the data.
    /// </summary>
    public class ExcelHelper
    {
        private readonly string _path;

        public ExcelHelper(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Reads the named sheet (the first when sheetName is empty). Blank rows are skipped. Returns
        /// null when the file cannot be read or has no such sheet.
        /// </summary>
        public DataTable ExcelToDataTableByOnline(string sheetName, int headerRowIndex)
        {
            IWorkbook workbook;
            try
            {
                byte[] bytes;
                if (_path.StartsWith("http://") || _path.StartsWith("https://"))
                {
                    using (var client = new WebClient())
                    {
                        bytes = client.DownloadData(_path);
                    }
                }
                else
                {
                    bytes = File.ReadAllBytes(_path);
                }
                using (var stream = new MemoryStream(bytes))
                {
                    workbook = WorkbookFactory.Create(stream);
                }
            }
            catch (System.Exception)
            {
                // an unreachable or unreadable file: the caller reports the sheet as unreadable
                return null;
            }
            var sheet = string.IsNullOrEmpty(sheetName) ? workbook.GetSheetAt(0) : workbook.GetSheet(sheetName);
            var header = sheet?.GetRow(headerRowIndex);
            if (header == null)
            {
                return null;
            }
            var formatter = new DataFormatter();
            var table = new DataTable();
            for (int c = 0; c < header.LastCellNum; c++)
            {
                var name = formatter.FormatCellValue(header.GetCell(c)).Trim();
                table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? "Column" + c : name);
            }
            for (int r = headerRowIndex + 1; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                var dataRow = table.NewRow();
                bool blank = true;
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    var text = formatter.FormatCellValue(row.GetCell(c));
                    dataRow[c] = text;
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        blank = false;
                    }
                }
                if (!blank)
                {
                    table.Rows.Add(dataRow);
                }
            }
            return table;
        }
    }
}
