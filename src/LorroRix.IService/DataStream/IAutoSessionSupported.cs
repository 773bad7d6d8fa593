/*
 * Declares a data stream's automatic session support, enable switch, filter string and instance
 * id.
 */
using System;

namespace LorroRix.IService.DataStream
{
    public interface IAutoSessionSupported
    {
        public bool IsSessionAutoSupported { get; }
        public bool IsSessionAutoEnabled { get; set; }
        public string SessionAutoFilter { get; set; }
        public Guid InstanceId { get; }
    }
}
