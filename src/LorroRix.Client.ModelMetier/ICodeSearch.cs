/*
 * Reads the file at a given path as a sequence of KeyValueList rows.
 */
using System.Collections.Generic;

internal interface ICodeSearch
{
    IEnumerable<KeyValueList> ReadRows(string filePath);
}
