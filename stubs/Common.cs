// Stand-in for the paint platform's common library: delegates, logging and number conversion.
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint
{
    public delegate void Handler();
    public delegate void Handler<T>(T value);
    public delegate void Handler<T1, T2>(T1 value1, T2 value2);
}

namespace DRAVEVIO.Robotics.Paint.Logging
{
    /// <summary>Writes log lines to standard error.</summary>
    public static class Log
    {
        public enum Severity { Information, Warning, Error }

        public static void Exception(Exception ex)
        {
            Msg(Severity.Error, ex.ToString());
        }

        public static void Msg(Severity severity, string message)
        {
            Console.Error.WriteLine("[" + severity + "] " + message);
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.Convert
{
    /// <summary>Number to text and back, always in the invariant culture.</summary>
    public static class Convert
    {
        public static string ToString(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToString(double value, int decimals)
        {
            return System.Math.Round(value, decimals).ToString(CultureInfo.InvariantCulture);
        }

        public static string ToString(double value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
