/*
 * Supplies series data as a dictionary mapping string keys to untyped object values.
 */
using LorroRix.ObjectData;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource
{
    public interface ISeriesDataSource
    {
        Dictionary<string, object> GetSeriesDatasource();
    }
}
