/*
 * Writes leveled, colored log lines to the console. Every public overload funnels into the private
 * Log method. The value overloads first copy their arguments into a per-instance scratch array
 * sized for that count, and Log clears that array once it is done. Log drops the call unless the
 * shared threshold in SimpleLogManager is on and no higher than the message's level. Otherwise it
 * picks a console color by level, formats the template with the values, prefixes elapsed time,
 * level name and logger name, and prints any exception text after the line.
 */
using System;
using System.Diagnostics;

namespace game.logger;

public class SimpleLogger : Logger
{
    /// <summary>
    /// Overwritten by the constructor; if null is passed in, Log prints an empty name in its place.
    /// </summary>
    private String _name = "logger";

    /// <summary>
    /// Scratch argument arrays, one for each count from one to nine, reused by every call on this
    /// instance instead of building a new params array. Log clears whichever array it receives in
    /// its finally block, so logged objects are not kept referenced between calls.
    /// </summary>
    private object[] _objs1 = new object[1];
    private object[] _objs2 = new object[2];
    private object[] _objs3 = new object[3];
    private object[] _objs4 = new object[4];
    private object[] _objs5 = new object[5];
    private object[] _objs6 = new object[6];
    private object[] _objs7 = new object[7];
    private object[] _objs8 = new object[8];
    private object[] _objs9 = new object[9];

    private LogLevel _previousLineLogLevel = LogLevel.OFF;

    /// <summary>
    /// Level descriptor compared by Ordinal, which grows with severity from OFF (0) to ERROR (5);
    /// Name is the text printed inside the brackets. Log picks colors by reference equality with
    /// the static instances below, so any other instance prints in the current console color.
    /// </summary>
    public class LogLevel
    {
        public String Name;
        public int Ordinal;

        /// <summary>
        /// OFF has the lowest ordinal and also acts as the off switch: as the manager's threshold
        /// it silences every level, through the first check in Log.
        /// </summary>
        public static readonly LogLevel OFF = new LogLevel { Name = "Off", Ordinal = 0 };
        public static readonly LogLevel TRACE = new LogLevel { Name = "Trace", Ordinal = 1 };
        public static readonly LogLevel DEBUG = new LogLevel { Name = "Debug", Ordinal = 2 };
        public static readonly LogLevel INFO = new LogLevel { Name = "Info", Ordinal = 3 };
        public static readonly LogLevel WARN = new LogLevel { Name = "Warn", Ordinal = 4 };
        public static readonly LogLevel ERROR = new LogLevel { Name = "Error", Ordinal = 5 };
        /// <summary>
        /// Listed in ordinal order, so each level's index here equals its Ordinal.
        /// </summary>
        public static readonly LogLevel[] LogLevels = { OFF, TRACE, DEBUG, INFO, WARN, ERROR };
    }

    /// <summary>
    /// Internal, so code outside this assembly obtains loggers through SimpleLogManager.GetLogger.
    /// </summary>
    internal SimpleLogger(String name)
    {
        _name = name;
    }

    /// <summary>
    /// Plain-message overloads pass no value array, so the text is printed verbatim without
    /// String.Format and braces need no escaping. A null message is printed as the word null rather
    /// than skipped.
    /// </summary>
    public void Trace(String log)
    {
        Log(null, LogLevel.TRACE, log ?? "null");
    }

    public void Debug(String log)
    {
        Log(null, LogLevel.DEBUG, log ?? "null");
    }

    public void Info(String log)
    {
        Log(null, LogLevel.INFO, log ?? "null");
    }

    public void Warn(String log)
    {
        Log(null, LogLevel.WARN, log ?? "null");
    }

    public void Error(String log)
    {
        Log(null, LogLevel.ERROR, log ?? "null");
    }

    /// <summary>
    /// One-value overloads store the value in the one-slot scratch array and format the template
    /// with it, e.g. Debug("hp={0}", 12) prints hp=12. A placeholder such as {1} has no matching
    /// value, so String.Format throws and Log takes its fallback path.
    /// </summary>
    public void Trace(String log, object val0)
    {
        _objs1[0] = val0;

        Log(null, LogLevel.TRACE, log, _objs1);
    }

    public void Debug(String log, object val0)
    {
        _objs1[0] = val0;

        Log(null, LogLevel.DEBUG, log, _objs1);
    }

    public void Info(String log, object val0)
    {
        _objs1[0] = val0;

        Log(null, LogLevel.INFO, log, _objs1);
    }

    public void Warn(String log, object val0)
    {
        _objs1[0] = val0;

        Log(null, LogLevel.WARN, log, _objs1);
    }

    public void Error(String log, object val0)
    {
        _objs1[0] = val0;

        Log(null, LogLevel.ERROR, log, _objs1);
    }

    /// <summary>
    /// The two-value overloads follow the same pattern with _objs2. Every slot is written before
    /// the call, so no value from an earlier call ends up in the output. Example: Info("{0} hit
    /// {1}", "orc", 7) prints orc hit 7.
    /// </summary>
    public void Trace(String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(null, LogLevel.TRACE, log, _objs2);
    }

    public void Debug(String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(null, LogLevel.DEBUG, log, _objs2);
    }

    public void Info(String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(null, LogLevel.INFO, log, _objs2);
    }

    public void Warn(String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(null, LogLevel.WARN, log, _objs2);
    }

    public void Error(String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(null, LogLevel.ERROR, log, _objs2);
    }

    /// <summary>
    /// Three values fill _objs3, so placeholders {0} to {2} are valid; a {3} in the template makes
    /// formatting fail and take the fallback path.
    /// </summary>
    public void Trace(String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(null, LogLevel.TRACE, log, _objs3);
    }

    public void Debug(String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(null, LogLevel.DEBUG, log, _objs3);
    }

    public void Info(String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(null, LogLevel.INFO, log, _objs3);
    }

    public void Warn(String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(null, LogLevel.WARN, log, _objs3);
    }

    public void Error(String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(null, LogLevel.ERROR, log, _objs3);
    }

    /// <summary>
    /// Four-value family using _objs4; placeholders may repeat or appear in any order, e.g. "{1}
    /// {0} {1}" with four values is still valid.
    /// </summary>
    public void Trace(String log, object val0, object val1, object val2, object val3)
    {
        _objs4[0] = val0;
        _objs4[1] = val1;
        _objs4[2] = val2;
        _objs4[3] = val3;

        Log(null, LogLevel.TRACE, log, _objs4);
    }

    public void Debug(String log, object val0, object val1, object val2, object val3)
    {
        _objs4[0] = val0;
        _objs4[1] = val1;
        _objs4[2] = val2;
        _objs4[3] = val3;

        Log(null, LogLevel.DEBUG, log, _objs4);
    }

    public void Info(String log, object val0, object val1, object val2, object val3)
    {
        _objs4[0] = val0;
        _objs4[1] = val1;
        _objs4[2] = val2;
        _objs4[3] = val3;

        Log(null, LogLevel.INFO, log, _objs4);
    }

    public void Warn(String log, object val0, object val1, object val2, object val3)
    {
        _objs4[0] = val0;
        _objs4[1] = val1;
        _objs4[2] = val2;
        _objs4[3] = val3;

        Log(null, LogLevel.WARN, log, _objs4);
    }

    public void Error(String log, object val0, object val1, object val2, object val3)
    {
        _objs4[0] = val0;
        _objs4[1] = val1;
        _objs4[2] = val2;
        _objs4[3] = val3;

        Log(null, LogLevel.ERROR, log, _objs4);
    }

    /// <summary>
    /// Five-value family using _objs5; a value may be null, which String.Format renders as empty
    /// text.
    /// </summary>
    public void Trace(String log, object val0, object val1, object val2, object val3, object val4)
    {
        _objs5[0] = val0;
        _objs5[1] = val1;
        _objs5[2] = val2;
        _objs5[3] = val3;
        _objs5[4] = val4;

        Log(null, LogLevel.TRACE, log, _objs5);
    }

    public void Debug(String log, object val0, object val1, object val2, object val3, object val4)
    {
        _objs5[0] = val0;
        _objs5[1] = val1;
        _objs5[2] = val2;
        _objs5[3] = val3;
        _objs5[4] = val4;

        Log(null, LogLevel.DEBUG, log, _objs5);
    }

    public void Info(String log, object val0, object val1, object val2, object val3, object val4)
    {
        _objs5[0] = val0;
        _objs5[1] = val1;
        _objs5[2] = val2;
        _objs5[3] = val3;
        _objs5[4] = val4;

        Log(null, LogLevel.INFO, log, _objs5);
    }

    public void Warn(String log, object val0, object val1, object val2, object val3, object val4)
    {
        _objs5[0] = val0;
        _objs5[1] = val1;
        _objs5[2] = val2;
        _objs5[3] = val3;
        _objs5[4] = val4;

        Log(null, LogLevel.WARN, log, _objs5);
    }

    public void Error(String log, object val0, object val1, object val2, object val3, object val4)
    {
        _objs5[0] = val0;
        _objs5[1] = val1;
        _objs5[2] = val2;
        _objs5[3] = val3;
        _objs5[4] = val4;

        Log(null, LogLevel.ERROR, log, _objs5);
    }

    /// <summary>
    /// Six-value family using _objs6, filled slot by slot in argument order, so slot i always holds
    /// the value for placeholder {i}.
    /// </summary>
    public void Trace(String log, object val0, object val1, object val2, object val3, object val4, object val5)
    {
        _objs6[0] = val0;
        _objs6[1] = val1;
        _objs6[2] = val2;
        _objs6[3] = val3;
        _objs6[4] = val4;
        _objs6[5] = val5;

        Log(null, LogLevel.TRACE, log, _objs6);
    }

    public void Debug(String log, object val0, object val1, object val2, object val3, object val4, object val5)
    {
        _objs6[0] = val0;
        _objs6[1] = val1;
        _objs6[2] = val2;
        _objs6[3] = val3;
        _objs6[4] = val4;
        _objs6[5] = val5;

        Log(null, LogLevel.DEBUG, log, _objs6);
    }

    public void Info(String log, object val0, object val1, object val2, object val3, object val4, object val5)
    {
        _objs6[0] = val0;
        _objs6[1] = val1;
        _objs6[2] = val2;
        _objs6[3] = val3;
        _objs6[4] = val4;
        _objs6[5] = val5;

        Log(null, LogLevel.INFO, log, _objs6);
    }

    public void Warn(String log, object val0, object val1, object val2, object val3, object val4, object val5)
    {
        _objs6[0] = val0;
        _objs6[1] = val1;
        _objs6[2] = val2;
        _objs6[3] = val3;
        _objs6[4] = val4;
        _objs6[5] = val5;

        Log(null, LogLevel.WARN, log, _objs6);
    }

    public void Error(String log, object val0, object val1, object val2, object val3, object val4, object val5)
    {
        _objs6[0] = val0;
        _objs6[1] = val1;
        _objs6[2] = val2;
        _objs6[3] = val3;
        _objs6[4] = val4;
        _objs6[5] = val5;

        Log(null, LogLevel.ERROR, log, _objs6);
    }

    /// <summary>
    /// Seven-value family using _objs7; formatting of any value, including its ToString call,
    /// happens inside Log, after the level check has passed.
    /// </summary>
    public void Trace(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
    {
        _objs7[0] = val0;
        _objs7[1] = val1;
        _objs7[2] = val2;
        _objs7[3] = val3;
        _objs7[4] = val4;
        _objs7[5] = val5;
        _objs7[6] = val6;

        Log(null, LogLevel.TRACE, log, _objs7);
    }

    public void Debug(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
    {
        _objs7[0] = val0;
        _objs7[1] = val1;
        _objs7[2] = val2;
        _objs7[3] = val3;
        _objs7[4] = val4;
        _objs7[5] = val5;
        _objs7[6] = val6;

        Log(null, LogLevel.DEBUG, log, _objs7);
    }

    public void Info(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
    {
        _objs7[0] = val0;
        _objs7[1] = val1;
        _objs7[2] = val2;
        _objs7[3] = val3;
        _objs7[4] = val4;
        _objs7[5] = val5;
        _objs7[6] = val6;

        Log(null, LogLevel.INFO, log, _objs7);
    }

    public void Warn(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
    {
        _objs7[0] = val0;
        _objs7[1] = val1;
        _objs7[2] = val2;
        _objs7[3] = val3;
        _objs7[4] = val4;
        _objs7[5] = val5;
        _objs7[6] = val6;

        Log(null, LogLevel.WARN, log, _objs7);
    }

    public void Error(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
    {
        _objs7[0] = val0;
        _objs7[1] = val1;
        _objs7[2] = val2;
        _objs7[3] = val3;
        _objs7[4] = val4;
        _objs7[5] = val5;
        _objs7[6] = val6;

        Log(null, LogLevel.ERROR, log, _objs7);
    }

    /// <summary>
    /// Eight-value family using _objs8; as in every value overload, nothing is formatted when the
    /// threshold filters the level out, so only the slot copies are done.
    /// </summary>
    public void Trace(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
    {
        _objs8[0] = val0;
        _objs8[1] = val1;
        _objs8[2] = val2;
        _objs8[3] = val3;
        _objs8[4] = val4;
        _objs8[5] = val5;
        _objs8[6] = val6;
        _objs8[7] = val7;

        Log(null, LogLevel.TRACE, log, _objs8);
    }

    public void Debug(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
    {
        _objs8[0] = val0;
        _objs8[1] = val1;
        _objs8[2] = val2;
        _objs8[3] = val3;
        _objs8[4] = val4;
        _objs8[5] = val5;
        _objs8[6] = val6;
        _objs8[7] = val7;

        Log(null, LogLevel.DEBUG, log, _objs8);
    }

    public void Info(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
    {
        _objs8[0] = val0;
        _objs8[1] = val1;
        _objs8[2] = val2;
        _objs8[3] = val3;
        _objs8[4] = val4;
        _objs8[5] = val5;
        _objs8[6] = val6;
        _objs8[7] = val7;

        Log(null, LogLevel.INFO, log, _objs8);
    }

    public void Warn(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
    {
        _objs8[0] = val0;
        _objs8[1] = val1;
        _objs8[2] = val2;
        _objs8[3] = val3;
        _objs8[4] = val4;
        _objs8[5] = val5;
        _objs8[6] = val6;
        _objs8[7] = val7;

        Log(null, LogLevel.WARN, log, _objs8);
    }

    public void Error(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
    {
        _objs8[0] = val0;
        _objs8[1] = val1;
        _objs8[2] = val2;
        _objs8[3] = val3;
        _objs8[4] = val4;
        _objs8[5] = val5;
        _objs8[6] = val6;
        _objs8[7] = val7;

        Log(null, LogLevel.ERROR, log, _objs8);
    }

    /// <summary>
    /// Nine values is the largest count with its own overloads and scratch array; no overload takes
    /// ten or more values.
    /// </summary>
    public void Trace(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
    {
        _objs9[0] = val0;
        _objs9[1] = val1;
        _objs9[2] = val2;
        _objs9[3] = val3;
        _objs9[4] = val4;
        _objs9[5] = val5;
        _objs9[6] = val6;
        _objs9[7] = val7;
        _objs9[8] = val8;

        Log(null, LogLevel.TRACE, log, _objs9);
    }

    public void Debug(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
    {
        _objs9[0] = val0;
        _objs9[1] = val1;
        _objs9[2] = val2;
        _objs9[3] = val3;
        _objs9[4] = val4;
        _objs9[5] = val5;
        _objs9[6] = val6;
        _objs9[7] = val7;
        _objs9[8] = val8;

        Log(null, LogLevel.DEBUG, log, _objs9);
    }

    public void Info(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
    {
        _objs9[0] = val0;
        _objs9[1] = val1;
        _objs9[2] = val2;
        _objs9[3] = val3;
        _objs9[4] = val4;
        _objs9[5] = val5;
        _objs9[6] = val6;
        _objs9[7] = val7;
        _objs9[8] = val8;

        Log(null, LogLevel.INFO, log, _objs9);
    }

    public void Warn(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
    {
        _objs9[0] = val0;
        _objs9[1] = val1;
        _objs9[2] = val2;
        _objs9[3] = val3;
        _objs9[4] = val4;
        _objs9[5] = val5;
        _objs9[6] = val6;
        _objs9[7] = val7;
        _objs9[8] = val8;

        Log(null, LogLevel.WARN, log, _objs9);
    }

    public void Error(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
    {
        _objs9[0] = val0;
        _objs9[1] = val1;
        _objs9[2] = val2;
        _objs9[3] = val3;
        _objs9[4] = val4;
        _objs9[5] = val5;
        _objs9[6] = val6;
        _objs9[7] = val7;
        _objs9[8] = val8;

        Log(null, LogLevel.ERROR, log, _objs9);
    }






    /// <summary>
    /// Exception-only overloads pass no message, so Log skips the timestamped header line and
    /// prints just the exception's text. That text is still colored by level and still subject to
    /// the threshold.
    /// </summary>
    public void Trace(Exception e)
    {
        Log(e, LogLevel.TRACE);
    }

    public void Debug(Exception e)
    {
        Log(e, LogLevel.DEBUG);
    }

    public void Info(Exception e)
    {
        Log(e, LogLevel.INFO);
    }

    public void Warn(Exception e)
    {
        Log(e, LogLevel.WARN);
    }

    public void Error(Exception e)
    {
        Log(e, LogLevel.ERROR);
    }

    /// <summary>
    /// Unlike the message-only overloads, a null message is passed through unchanged, so only the
    /// exception text is printed. A non-null message is printed verbatim in its header line,
    /// followed by the exception.
    /// </summary>
    public void Trace(Exception e, String log)
    {
        Log(e, LogLevel.TRACE, log);
    }

    public void Debug(Exception e, String log)
    {
        Log(e, LogLevel.DEBUG, log);
    }

    public void Info(Exception e, String log)
    {
        Log(e, LogLevel.INFO, log);
    }

    public void Warn(Exception e, String log)
    {
        Log(e, LogLevel.WARN, log);
    }

    public void Error(Exception e, String log)
    {
        Log(e, LogLevel.ERROR, log);
    }

    /// <summary>
    /// Exception-plus-value overloads format the message like the value-only ones and then print
    /// the exception beneath it. This family exists only for one to three values.
    /// </summary>
    public void Trace(Exception e, String log, object val0)
    {
        _objs1[0] = val0;

        Log(e, LogLevel.TRACE, log, _objs1);
    }

    public void Debug(Exception e, String log, object val0)
    {
        _objs1[0] = val0;

        Log(e, LogLevel.DEBUG, log, _objs1);
    }

    public void Info(Exception e, String log, object val0)
    {
        _objs1[0] = val0;

        Log(e, LogLevel.INFO, log, _objs1);
    }

    public void Warn(Exception e, String log, object val0)
    {
        _objs1[0] = val0;

        Log(e, LogLevel.WARN, log, _objs1);
    }

    public void Error(Exception e, String log, object val0)
    {
        _objs1[0] = val0;

        Log(e, LogLevel.ERROR, log, _objs1);
    }

    /// <summary>
    /// Two values with an exception, using the same _objs2 array as the value-only two-argument
    /// overloads.
    /// </summary>
    public void Trace(Exception e, String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(e, LogLevel.TRACE, log, _objs2);
    }

    public void Debug(Exception e, String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(e, LogLevel.DEBUG, log, _objs2);
    }

    public void Info(Exception e, String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(e, LogLevel.INFO, log, _objs2);
    }

    public void Warn(Exception e, String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(e, LogLevel.WARN, log, _objs2);
    }

    public void Error(Exception e, String log, object val0, object val1)
    {
        _objs2[0] = val0;
        _objs2[1] = val1;

        Log(e, LogLevel.ERROR, log, _objs2);
    }

    /// <summary>
    /// Three values with an exception, the largest count offered alongside an exception.
    /// </summary>
    public void Trace(Exception e, String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(e, LogLevel.TRACE, log, _objs3);
    }

    public void Debug(Exception e, String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(e, LogLevel.DEBUG, log, _objs3);
    }

    public void Info(Exception e, String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(e, LogLevel.INFO, log, _objs3);
    }

    public void Warn(Exception e, String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(e, LogLevel.WARN, log, _objs3);
    }

    public void Error(Exception e, String log, object val0, object val1, object val2)
    {
        _objs3[0] = val0;
        _objs3[1] = val1;
        _objs3[2] = val2;

        Log(e, LogLevel.ERROR, log, _objs3);
    }

    /// <summary>
    /// Single sink for every overload. The exception is printed after the message when present. log
    /// is the template or plain text, and vals, when given, is the caller's scratch array, which
    /// this method clears on exit. Any failure while writing is caught and reported on the console
    /// instead of reaching the caller.
    /// </summary>
    private void Log(Exception e, LogLevel logLevel, String log = null, object[] vals = null)
    {
        try
        {
            // Threshold check against the shared level. With the manager at WARN (4), an Info call
            // (3) returns here because 4 > 3, while Error (5) passes. With the manager at OFF (0),
            // the second test would never hold, so OFF is tested on its own and every call
            // returns.
            if (SimpleLogManager.LogLevel.Ordinal == LogLevel.OFF.Ordinal || SimpleLogManager.LogLevel.Ordinal > logLevel.Ordinal)
            {
                return;
            }


            // The chosen color stays set for both the header and the exception text until the
            // reset near the end.
            if (logLevel == LogLevel.TRACE)
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
            }
            else if (logLevel == LogLevel.DEBUG)
            {
                Console.ForegroundColor = ConsoleColor.White;
            }
            else if (logLevel == LogLevel.INFO)
            {
                Console.ForegroundColor = ConsoleColor.DarkCyan;
            }
            else if (logLevel == LogLevel.WARN)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
            }
            else if (logLevel == LogLevel.ERROR)
            {
                Console.ForegroundColor = ConsoleColor.Red;
            }

            // A null log means exception-only output, so no header line is written.
            if (log != null)
            {

                String msg;
                try
                {
                    if (vals != null)
                    {
                        // String.Format throws when a placeholder index exceeds vals or the braces
                        // are malformed; the catch below handles that.
                        msg = String.Format(log, vals);
                    }
                    else
                    {
                        msg = log;
                    }
                }
                catch
                {
                    // Keeps the line from being lost when formatting fails: the template and the
                    // value array are joined with a space instead of being formatted.
                    msg = String.Join(" ", log, vals);
                }

                // Header layout: elapsed time as minutes, seconds and milliseconds, bracketed
                // level name, logger name, then the message, e.g. 1:05.250 - [Warn] Player : low
                // hp after 65.25 seconds. The m specifier shows only the minutes component, so
                // after an hour the count restarts at 0.
                System.Console.WriteLine("{0:m\\:ss\\.fff} - [{1}] {2} : {3}", SimpleLogManager.LoggerStopWatch.Elapsed, logLevel.Name, _name ?? "", msg);
            }

            if (e != null)
            {
                // Exception.ToString includes type, message and stack trace, printed on lines
                // after the header.
                System.Console.WriteLine(e.ToString());
            }

            // Restores default console colors so later output outside this logger is not tinted.
            System.Console.ResetColor();
        }
        catch (Exception ex)
        {
            // Failures while logging are printed as two plain console lines rather than propagated
            // to the caller.
            System.Console.WriteLine("Error while logging");
            System.Console.WriteLine(ex);
        }
        finally
        {
            // Runs even on the early threshold return, so the scratch array holds no references
            // after this call and the next overload starts from empty slots.
            if (vals != null)
                Array.Clear(vals, 0, vals.Length);
        }
    }
}
