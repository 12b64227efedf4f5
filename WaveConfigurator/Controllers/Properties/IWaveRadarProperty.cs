/*
 * Describes a readable radar property: text for its value, description and units, an asynchronous
 * FetchValue, and a change event.
 */
using System;
using System.Threading.Tasks;

namespace WaveConfigurator.Controllers.Properties
{
    public interface IWaveRadarProperty
    {
        event System.EventHandler OnValueChanged;
        string Value { get; }
        string Description { get; }
        string Units { get; }
        string ValueAndUnits { get; }
        Task FetchValue(int tries, bool silentErrors);
    }
}
