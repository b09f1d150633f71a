/*
 * A minimal result table: Columns holds the column names, and Rows holds DataRow entries that
 * AddRow fills and the indexer reads by position.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 簡易使用のDataTableクラス(テスト用に作ったのでデータ参照と行の追加する以外は正常に動作しません。)
/// </summary>
public class DataTable
{
    public DataTable()
    {
        Columns = new List<string>();
        Rows = new List<DataRow>();
    }
    public List<string> Columns { get; set; }
    public List<DataRow> Rows { get; set; }

    /// <summary>
    /// DataRowの配列を返します。
    /// </summary>
    /// <param name="row">行</param>
    /// <returns>DataRowの配列</returns>
    public DataRow this[int row]
    {
        get
        {
            return Rows[row];
        }
    }

    /// <summary>
    /// DataRowを追加
    /// </summary>
    /// <param name="values">object[]</param>
    public void AddRow(object[] values)
    {
        // Values map to columns by position: Columns {"NO", "A"} with values {3, 0} gives
        // row["NO"] = 3 and row["A"] = 0. A repeated column name keeps the later value.
        if (values.Length != Columns.Count)
        {
            throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
        }

        DataRow row = new DataRow();

        for (int i = 0; i < values.Length; i++)
        {
            row[Columns[i]] = values[i];
        }
        Rows.Add(row);
    }
}
