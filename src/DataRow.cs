/*
 * A string-keyed row whose indexer gives null for a missing column and adds or overwrites on set;
 * this indexer applies only through DataRow-typed references.
 */
using System.Collections.Generic;

/// <summary>
/// 簡易使用のDataRowクラス
///</summary>
public class DataRow : Dictionary<string, object>
{
    public new object this[string column]
    {
        get
        {
            if (ContainsKey(column))
            {
                return base[column];
            }
            return null;
        }
        set
        {
            if (ContainsKey(column))
            {
                base[column] = value;
            }
            else
            {
                Add(column, value);
            }
        }
    }
}
