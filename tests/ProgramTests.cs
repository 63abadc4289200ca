/*
 * Drives Program.StartCalculator's console loop by swapping in scripted input and capturing
 * output, then compares the transcript. Run restores the original streams and normalizes line
 * endings.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// Every test that redirects Console stays in this class, since xunit runs classes in parallel.
public class ProgramTests
{
    /// <summary>
    /// Per the assertion at 105, this command list is printed at start-up and again for "help".
    /// </summary>
    const string Rools = "команды \"CL:\"\n\"help\" - помощь\n\"rool\" - правила записи выражений\n"
        + "\"quit\" - выход\n\"exit\" - выход\n\"test\" - примеры\n\"clr\" - очистить экран\n";
    /// <summary>
    /// Every session's output begins with this banner, list and first prompt.
    /// </summary>
    const string Start = "Запустился \"Calculator\"\n" + Rools + "CL: ";

    static string Run(string input)
    {
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            // The loop runs on a worker task with a 30-second limit, so a loop that never stops
            // fails instead of hanging the run.
            Assert.True(Task.Run(() => new Program().StartCalculator()).Wait(TimeSpan.FromSeconds(30)), "the loop did not end");
        }
        finally
        {
            Console.SetIn(oldIn);
            Console.SetOut(oldOut);
        }
        // CRLF becomes \n so the expected strings also match on Windows.
        return output.ToString().Replace("\r\n", "\n");
    }

    [Fact]
    public void SessionWithEveryCommandEndsOnQuit()
    {
        string output = Run("1+2*3\nfig\n\nhelp\nrool\ntest\nclr\nquit\n1+1\n");

        // The empty line prints nothing but another prompt, hence "CL: CL: ".
        Assert.StartsWith(Start + "7\nCL: ошибка : не известный оператор : \"fig\"\n для помощи напишите \"help\" \nCL: CL: " + Rools, output);
        Assert.Contains("CL: " + CMathOperator.Help() + "\nCL: TEST : \n", output);
        Assert.Contains("CL:   10/0  \nошибка : делить на ноль нельзя\n", output);
        // Ending right after the prompt shows that the "1+1" following quit was never evaluated.
        Assert.EndsWith("END TEST\nCL: CL: ", output);
    }

    [Fact]
    public void ExitEndsTheLoop()
    {
        Assert.Equal(Start, Run("exit\n1+1\n"));
    }

    [Fact]
    public void EndOfInputEndsTheLoop()
    {
        // Without quit or exit, the loop stops once input runs out, after printing one more
        // prompt.
        Assert.Equal(Start + "2\nCL: ", Run("1+1\n"));
    }
}
