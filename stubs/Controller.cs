// Stand-in for the IRC5 robot controller (a device): options, configuration, IO signals, motion and
// the paint part, all held in memory.
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.Math;
using DRAVEVIO.Robotics.Paint.PIB;
using CfgAttribute = DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.Attribute;

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5
{
    public class Controller
    {
        private readonly List<string> m_Options = new List<string>();
        private readonly Configuration.Configuration m_Configuration = new Configuration.Configuration();
        private readonly Motion.Motion m_Motion = new Motion.Motion();
        private readonly Paint.PaintController m_PaintController = new Paint.PaintController();
        private readonly PaintInterfaceBoard m_PIB = new PaintInterfaceBoard();

        public List<string> Options { get { return m_Options; } }
        public Configuration.Configuration Configuration { get { return m_Configuration; } }
        public Motion.Motion Motion { get { return m_Motion; } }
        public Paint.PaintController PaintController { get { return m_PaintController; } }
        public PaintInterfaceBoard PIB { get { return m_PIB; } }

        public static bool HasOption(IList<string> options, string option)
        {
            return options.Contains(option);
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration
{
    /// <summary>Domains hold types, types hold instances, instances hold attribute values.</summary>
    public class Configuration
    {
        private readonly Dictionary<string, Domain> m_Domains = new Dictionary<string, Domain>();

        public bool IsMaster { get; private set; }

        public Domain GetDomain(string name)
        {
            Domain domain;
            m_Domains.TryGetValue(name, out domain);
            return domain;
        }

        public bool RequestMaster()
        {
            IsMaster = true;
            return true;
        }

        public void ReleaseMaster()
        {
            IsMaster = false;
        }

        /// <summary>Answers the instance, creating it, its type and its domain when missing.</summary>
        public Attribute Instance(string domain, string type, string instance)
        {
            if (!m_Domains.ContainsKey(domain))
                m_Domains[domain] = new Domain();
            return m_Domains[domain].Instance(type, instance);
        }
    }

    public class Domain
    {
        private readonly Dictionary<string, Type> m_Types = new Dictionary<string, Type>();

        public Type GetType(string name)
        {
            Type type;
            m_Types.TryGetValue(name, out type);
            return type;
        }

        internal Attribute Instance(string type, string instance)
        {
            if (!m_Types.ContainsKey(type))
                m_Types[type] = new Type();
            return m_Types[type].Instance(instance);
        }
    }

    public class Type
    {
        private readonly Dictionary<string, Attribute> m_Instances = new Dictionary<string, Attribute>();

        public Attribute GetAttribute(string instance)
        {
            Attribute attribute;
            m_Instances.TryGetValue(instance, out attribute);
            return attribute;
        }

        internal Attribute Instance(string instance)
        {
            if (!m_Instances.ContainsKey(instance))
                m_Instances[instance] = new Attribute();
            return m_Instances[instance];
        }
    }

    /// <summary>One configuration instance and its attribute values.</summary>
    public class Attribute
    {
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();

        public string GetValue(string name)
        {
            string value;
            return m_Values.TryGetValue(name, out value) ? value : "";
        }

        public uint Set(string name, string value)
        {
            m_Values[name] = value;
            return 0x48000;
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem
{
    public class IOSignal
    {
        private double m_Value;

        public event Handler<IOSignal, double> ValueChanged;

        public double Value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value)
                    return;
                m_Value = value;
                Handler<IOSignal, double> handler = ValueChanged;
                if (handler != null)
                    handler(this, value);
            }
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion
{
    public enum CoordinateSystem { World, Base, Wobj }

    /// <summary>A unit with its tool, its base frame origin in world and its current TCP in world.</summary>
    public class MechanicalUnit
    {
        public MechanicalUnit(string name, string tool, Vector baseFrame)
        {
            Name = name; Tool = tool; BaseFrame = baseFrame;
            Tcp = new Vector(0, 0, 0);
        }

        public string Name { get; private set; }
        public string Tool { get; private set; }
        public Vector BaseFrame { get; private set; }
        public Vector Tcp { get; private set; }

        /// <summary>World and wobj0 answer the TCP in world; Base answers it relative to the base frame.</summary>
        public Transformation GetPosition(CoordinateSystem coordinateSystem, string wobj, string tool)
        {
            Transformation transformation = new Transformation();
            transformation.Translation.SetFrom(coordinateSystem == CoordinateSystem.Base ? Tcp - BaseFrame : Tcp);
            return transformation;
        }
    }

    public class Jogging
    {
        /// <summary>The name of the unit being jogged.</summary>
        public string MechanicalUnit { get; set; }
    }

    public class Motion
    {
        private readonly List<MechanicalUnit> m_Units = new List<MechanicalUnit>();
        private readonly Jogging m_Jogging = new Jogging();

        public List<MechanicalUnit> Units { get { return m_Units; } }
        public Jogging Jogging { get { return m_Jogging; } }

        public MechanicalUnit GetMechanicalUnit(string name)
        {
            return m_Units.Find(unit => unit.Name == name);
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Paint
{
    public class Conveyor
    {
        public Conveyor(string name)
        {
            Name = name;
            Position = new IOSignal();
            Connected = new IOSignal();
            WaitWObj = new IOSignal();
        }

        public string Name { get; private set; }
        public IOSignal Position { get; set; }
        public IOSignal Connected { get; set; }
        public IOSignal WaitWObj { get; set; }
        public ConveyorTracker Tracker { get; set; }
        /// <summary>The conveyor's configuration instance.</summary>
        public CfgAttribute Attribute { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class PaintController
    {
        private readonly List<Conveyor> m_Conveyors = new List<Conveyor>();

        public Conveyor ActiveConveyor { get; set; }
        public IList<Conveyor> Conveyors { get { return m_Conveyors; } }
    }
}
