/*
 * Extends a readable radar property with editing: min, max, custom range text and allowed values
 * for display or checking, IsValid for testing input, and an asynchronous SetValue with a try
 * count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WaveConfigurator.Controllers.Properties
{
    public interface IWaveRadarEditProperty : IWaveRadarProperty
    {
        string MinValue { get; }
        string MaxValue { get; }
        string CustomRangeInformation { get; }
        List<string> AllowableValues { get; }
        Task SetValue(string value, int tries = 3, bool silentErrors = false);
        bool IsValid(string value);
    }
}
