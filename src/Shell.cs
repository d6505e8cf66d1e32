using System.Diagnostics;

public class Shell
{

    private static Process shellp(string filename, string arguments)
    {
        Process p = new Process
        {
            StartInfo = {
                Arguments = arguments,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                FileName = filename,
            }
        };
        p.Start();
        return p;
    }

    /// <summary>
    /// Reads all output before waiting, and drains the error stream meanwhile, so the child does not
    /// block on a full pipe. Only standard output is returned.
    /// </summary>
    public static string shell(string filename, string arguments)
    {
        using (Process p = shellp(filename, arguments))
        {
            p.BeginErrorReadLine();
            string res = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return res;
        }
    }
}
