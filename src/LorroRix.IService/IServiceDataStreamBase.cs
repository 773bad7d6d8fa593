/*
 * Pushes cars to a stream service; the ref parameters let it hand back updated car and driver
 * provider ids.
 */
using System.Collections.Generic;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceDataStreamBase
    {
        public void SetCars(IEnumerable<Car> cars, bool sendToClientInNewTask, ref IEnumerable<string> updatedCarsProvidersId, ref IEnumerable<string> updatedDriversProviderIds);
    }
}
