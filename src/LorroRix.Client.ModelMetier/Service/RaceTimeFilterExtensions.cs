using System.Collections.Generic;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData.Types;

namespace LorroRix.Client.ModelMetier.Service;

/// <summary>
/// Lets the services filter a typed sequence by race time without naming its type again.
/// </summary>
public static class RaceTimeFilterExtensions
{
	public static IEnumerable<T> FilterByRaceTime<T>(this IServiceRaceTime srv, IEnumerable<T> objects) where T : class, ITimeObject, new()
		=> srv.FilterByRaceTime<T>(objects);

	public static T FilterByRaceTime<T>(this IServiceRaceTime srv, T obj, int adjustedValue) where T : class, ITimeObject, new()
		=> srv.FilterByRaceTime<T>(obj, adjustedValue);
}
