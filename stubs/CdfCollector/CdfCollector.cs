// Stand-in for CdfCollector.exe, the CDF trace collector of the product's maker, which cannot be
// had. Usage: CdfCollector.exe LEVEL OUTPUTDIR. It records one trace session in OUTPUTDIR: the
// session's providers in TraceProviders.ctl, and in RcvrLogs.etl the level, the start, a record
// each second and the stop, until its standard input closes.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

internal static class CdfCollector
{
    private static int Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int level))
        {
            Console.Error.WriteLine("usage: CdfCollector.exe LEVEL OUTPUTDIR");
            return 2;
        }
        Directory.CreateDirectory(args[1]);
        File.WriteAllText(Path.Combine(args[1], "TraceProviders.ctl"), string.Format(CultureInfo.InvariantCulture, "DiagnosticTool {0}{1}", level, Environment.NewLine));
        using (var etl = new StreamWriter(Path.Combine(args[1], "RcvrLogs.etl")) { AutoFlush = true })
        {
            etl.WriteLine("Level: {0}", level);
            etl.WriteLine("Start: {0:o}", DateTime.UtcNow);
            var stopped = new ManualResetEvent(false);
            new Thread(() => { Console.In.ReadToEnd(); stopped.Set(); }) { IsBackground = true }.Start();
            for (int record = 1; !stopped.WaitOne(1000); record++)
            {
                etl.WriteLine("Record {0}: {1:o}", record, DateTime.UtcNow);
            }
            etl.WriteLine("Stop: {0:o}", DateTime.UtcNow);
        }
        return 0;
    }
}
