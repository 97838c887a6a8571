// Stand-in for the paint interface board (PIB) and its IPS devices: devices with their signals and
// parameter sets, held in memory.
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.PIB;

namespace ici.ips
{
    public class Signal
    {
        public Signal(string name, double value, string unit)
        {
            Name = name; Value = value; Unit = unit;
        }

        public string Name { get; private set; }
        /// <summary>A boxed double.</summary>
        public object Value { get; set; }
        public string Unit { get; private set; }
    }

    public class Device
    {
        private readonly List<EditParameters> m_Parameters = new List<EditParameters>();

        public Device(string name)
        {
            Name = name;
            Signals = new List<Signal>();
        }

        public string Name { get; private set; }
        public List<Signal> Signals { get; private set; }

        public IList<EditParameters> GetParameters()
        {
            return m_Parameters;
        }

        /// <summary>Adds a parameter set of the given signals, owned by the tracker.</summary>
        public void AddParameters(ConveyorTracker owner, params Signal[] signals)
        {
            Signals.AddRange(signals);
            List<EditParameter> list = new List<EditParameter>();
            foreach (Signal signal in signals)
                list.Add(new EditParameter(new Parameter(owner), signal));
            m_Parameters.Add(new EditParameters(list));
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.PIB
{
    using ici.ips;

    public class ConveyorTracker
    {
        public ConveyorTracker(string name, Device encoder)
        {
            Name = name; Encoder = encoder;
        }

        public string Name { get; private set; }
        public Device Encoder { get; private set; }
    }

    public class Parameter
    {
        public Parameter(ConveyorTracker owner)
        {
            Owner = owner;
        }

        public ConveyorTracker Owner { get; private set; }
    }

    /// <summary>One device parameter: an edited value waits here until its set is saved.</summary>
    public class EditParameter
    {
        private object m_Edited;

        public EditParameter(Parameter parameter, Signal signal)
        {
            Parameter = parameter; Signal = signal;
        }

        public string Name { get { return Signal.Name; } }
        public Parameter Parameter { get; private set; }
        public Signal Signal { get; private set; }

        public object Value
        {
            get { return m_Edited ?? Signal.Value; }
            set { m_Edited = value; }
        }

        internal void Save()
        {
            if (m_Edited != null)
                Signal.Value = m_Edited;
            m_Edited = null;
        }
    }

    public class EditParameters : IEnumerable<EditParameter>
    {
        public EditParameters(List<EditParameter> list)
        {
            List = list;
        }

        public List<EditParameter> List { get; private set; }

        /// <summary>Writes each edited value to the device.</summary>
        public bool Save()
        {
            foreach (EditParameter parameter in List)
                parameter.Save();
            return true;
        }

        public bool Activate()
        {
            return true;
        }

        public IEnumerator<EditParameter> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DeviceList : List<Device>
    {
        public Device[] GetDevices()
        {
            return ToArray();
        }
    }

    /// <summary>The board lists its devices under Parameters.</summary>
    public class PaintInterfaceBoard
    {
        private readonly DeviceList m_Parameters = new DeviceList();

        public DeviceList Parameters { get { return m_Parameters; } }
    }
}

namespace DRAVEVIO.Robotics.Paint.IPS.Util
{
    using ici.ips;

    public static class Util
    {
        public static Signal FindSignal(IEnumerable<Signal> signals, string name)
        {
            foreach (Signal signal in signals)
                if (signal.Name == name)
                    return signal;
            return null;
        }
    }
}
