/*
 * Runs a console calculator. StartCalculator reads lines, handles a few command words and passes
 * any other line to CTreeMaker.CreateTree, then evaluates the returned tree with
 * CMathTreeItem.Calculator. CAnalyzer tokenizes the text with a character-driven state machine
 * into CCodeItem tokens typed by CI values. Tree nodes hold an OperatorItem delegate bound to one
 * of the static CG_ methods, which share a (left, right) signature and ignore the half they do not
 * need. The order of CI members is relied on by CCodeItem.CodeName and by range checks in
 * CTreeMaker, so these must change together.
 */
using System;
using System.Collections;
using System.Text;

class Program
{
    /// <summary>
    /// One tree maker serves every line; each CreateTree call replaces its token list.
    /// </summary>
    CTreeMaker ctm = new CTreeMaker();

    public void StartCalculator()
    {
        string line;
        Console.Out.WriteLine("Запустился \"Calculator\"");
        PrintCommands();
        while (true)
        {
            // Any parse or evaluation error is printed and the loop goes on with the next line.
            // Only "quit", "exit" or the end of the input end the loop.
            try
            {
                Console.Out.Write("CL: ");
                line = Console.In.ReadLine();
                if (line == "help")
                    PrintCommands();
                else
                    if (line == "rool")
                        Console.Out.WriteLine(CMathOperator.Help());
                    else
                        if (line == "quit" || line == null)
                            break;
                        else
                            if (line == "exit")
                                break;
                            else
                                if (line == "test")
                                    Test();
                                else
                                    if (line == "clr")
                                        Console.Clear();
                                    else if (line == "")
                                    {
                                    }
                                    else
                                    {
                                        // Commands match only exactly, so "help " with a trailing
                                        // space is parsed as an expression and fails as an unknown
                                        // word.
                                        Console.Out.WriteLine(ctm.CreateTree(line).Calculator());
                                    }
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("ошибка : " + e.Message);
                Console.Out.WriteLine(" для помощи напишите \"help\" ");
            }
        }
    }
    private void Test()
    {
        // Each sample runs in its own try block, so a failing one prints its message and the rest
        // still run; for example "+10---15" prints -5 and "10/0" reports division by zero.
        string[] MyTestLine = 
            {
                " (( 20 + 10 ) / 10 * sin( 10 ) )   ",
                "  +10---15  ",
                " pow( sin( 5.5 ), 2 ) + pow( cos( 5.5 ), 2 )   ",
                " pow5.5,2 ",      // ошибка
                "  sin 0.  + sin .0     ",
                " cos 0 + 1  ",
                " (0.000001+0.000001)/2*2+1  ",
                "  10/0  ",        // ошибка
                "  fig + 10  ",    // ошибка
                "  10 + * 10  ",     // ошибка
                "  2.0   1.0  ",      // ошибка
            };
        Console.Out.WriteLine("TEST : ");
        foreach (string i in MyTestLine)
        {
            try
            {
                Console.Out.WriteLine("CL: " + i);
                Console.Out.WriteLine(ctm.CreateTree(i).Calculator());
            }
            catch(Exception e)
            {
                Console.Out.WriteLine("ошибка : " + e.Message);
            }
        }
        Console.Out.WriteLine("END TEST");
    }
    private void PrintCommands()
    {
        Console.Out.WriteLine("команды \"CL:\"");
        Console.Out.WriteLine("\"help\" - помощь");
        Console.Out.WriteLine("\"rool\" - правила записи выражений");
        Console.Out.WriteLine("\"quit\" - выход");
        Console.Out.WriteLine("\"exit\" - выход");
        Console.Out.WriteLine("\"test\" - примеры");
        Console.Out.WriteLine("\"clr\" - очистить экран");
    }
}
/// <summary>
/// Expression tree node: with cmo_oi null it is a number leaf, otherwise cmo_oi is applied to the
/// values of whichever children exist.
/// </summary>
class CMathTreeItem
{
    public double data;
    public CMathTreeItem left;
    public CMathTreeItem right;
    public CMathOperator.OperatorItem cmo_oi;

    /// <summary>
    /// Evaluates children first and passes 0 for a missing child. Constants get (0, 0), unary
    /// functions (argument in left) get (value, 0), and unary plus or minus (operand in right) get
    /// (0, value); for example, unary minus over 3 calls CG_unar_minus(0, 3) = -3.
    /// </summary>
    public double Calculator()
    {
        if (cmo_oi == null)     // операция не произвенна
        {
            return data;
        }
        else                    // операция произвенна
        {
            if (left == null && right == null)  // константа
                return cmo_oi(0, 0);
            else if (right == null)     // операция возвращающая первый аргумент
                return cmo_oi(left.Calculator(), 0);
            else if (left == null)      // операция возвращающая второй аргумент
                return cmo_oi(0, right.Calculator());
            else                        // просто операция
                return cmo_oi(left.Calculator(), right.Calculator());
        }

    }
}
/// <summary>
/// Token produced by CAnalyzer: either a number in data, or an operator, bracket or comma whose
/// type is its CI value.
/// </summary>
class CCodeItem
{
    /// <summary>
    /// Indexed by CI value, so entry i must be the text of CI member i from plus to bracket_right;
    /// the constructor and ToString both depend on this.
    /// </summary>
    static string[] CodeName = 
    {
        "+",        // plus
        "-",        // minus
        "*",        // multiply
        "/",        // divide
        "cos",      // cos
        "sin",      // sin
        "tg",       // tg
        "ctg",      // ctg
        "ln",       // ln
        "pow",      // pow
        "log",      // log
        "pi",       // pi
        "e",        // e
        "(",        // bracket_left (
        ",",        // comma
        ")",        // bracket_right )
    };
    public double data;
    public int type;
    public CCodeItem(string name, int _type)
    {
        // _type only separates numbers from everything else; any other value, CI.unknown included,
        // means the text is looked up in CodeName.
        if (_type == (int)CI.data)
        {
            type = (int)CI.data;
            data = MyAToDouble(name);
        }
        else
        {
            data = 0;
            // The match is exact and case-sensitive, so "Sin" or "fig" throws below.
            for (int i = (int)CI.plus; i <= (int)CI.bracket_right; i++)
            {
                if (name == CodeName[i])
                {
                    type = i;
                    return;
                }
            }
            throw new Exception("не известный оператор : \"" + name + "\"");
        }
    }
    public override string ToString()
    {
        switch (type)
        {
            case (int)CI.data:
                return "" + data;
            case (int)CI.unknown:
                return "unknown";
            default:
                return CodeName[type];
        }
    }
    /// <summary>
    /// Builds the value from the digits one at a time, with no culture-dependent parsing. For
    /// example, "12.5" gives 0.1*5 + 12 = 12.5. The whole part is a double, so long integer parts
    /// do not overflow.
    /// </summary>
    private double MyAToDouble(string name)
    {
        int i = 0;
        double data = 0;
        double data_int = 0;

        // The text comes from CAnalyzer as digits with at most one '.'. A trailing dot, as in
        // "5.", leaves the second loop empty and gives 5.
        while (i < name.Length && name[i] != '.')
        {
            data_int *= 10;
            data_int += (name[i] - '0');

            i++;
        }
        if (i == name.Length)
        {
            data += data_int;
            return data;
        }

        i++;

        double data_doub = 0.1;

        while (i < name.Length)
        {
            data += data_doub * (name[i] - '0');
            data_doub /= 10;

            i++;
        }
        data += data_int;

        return data;
    }
};

class CMathOperator
{
    /// <summary>
    /// Values within 1e-7 of zero count as zero in the domain checks below, so dividing by
    /// 0.00000005 is refused just like dividing by 0.
    /// </summary>
    static private bool IsNull(double data)
    {
        return -0.0000001 < data && data < 0.0000001;
    }
    static public double CG_plus(double left, double right)
    {
        return left + right;
    }
    static public double CG_minus(double left, double right)
    {
        return left - right;
    }
    /// <summary>
    /// Unary forms take their operand from right, which is where CTreeMaker places it.
    /// </summary>
    static public double CG_unar_plus(double left, double right)
    {
        return right;
    }
    static public double CG_unar_minus(double left, double right)
    {
        return -right;
    }
    static public double CG_multiply(double left, double right)
    {
        return left * right;
    }
    static public double CG_divide(double left, double right)
    {
        if (IsNull(right))
            throw new Exception("делить на ноль нельзя");
        return left / right;
    }
    // f ( ( x ), ( x ) )
    static public double CG_pow(double left, double right)//основание степени, степень
    {
        // Any exponent near zero returns 1, whatever the base.
        if (IsNull(right))
            return 1;
        else if (left < 0) // отрицательное основание
        {
            // A negative base is refused for exponents strictly between -1 and 1, e.g. pow(-8,
            // 0.5). Other exponents go to Math.Pow, which returns NaN for a negative base with a
            // non-integer exponent such as pow(-8, 1.5).
            if (right < 1 && right > -1)
                throw new Exception("Корень извлечь из отрицательного числа нельзя : " + left);
            else
                return Math.Pow(left, right);
        }
        else
            return Math.Pow(left, right);
    }
    /// <summary>
    /// Computes the logarithm of left in base right as ln(left) / ln(right), so log(8, 2) = 3.
    /// </summary>
    static public double CG_log(double left, double right)
    {
        // Rejects an argument or base that is negative or near zero, and a base near 1, where
        // ln(right) would be zero.
        if (IsNull(left) || IsNull(right) || IsNull(right - 1) || left < 0 || right < 0)
        {
            throw new Exception("log(" + left + "," + right + ") не существует ");//функция не определенна
        }
        return Math.Log(left) / Math.Log(right);
    }

    // f ( ( x ) )
    static public double CG_sin(double left, double right)
    {
        return Math.Sin(left);
    }
    static public double CG_cos(double left, double right)
    {
        return Math.Cos(left);
    }
    static public double CG_tg(double left, double right)
    {
        // Undefined where cos is near zero; tg(pi / 2) throws because Math.Cos(Math.PI / 2) is
        // about 6e-17.
        double cos = Math.Cos(left);
        if (IsNull(cos))
            throw new Exception("tg этого числа не существует : " + left);//функция не определенна
        return Math.Sin(left) / cos;
    }
    static public double CG_ctg(double left, double right)
    {
        // Undefined where sin is near zero, e.g. ctg(0) or ctg(pi).
        double sin = Math.Sin(left);
        if (IsNull(sin))
            throw new Exception("ctg этого числа не существует : " + left);//функция не определенна
        return Math.Cos(left) / sin;
    }
    static public double CG_ln(double left, double right)
    {
        // Zero and negative values throw, with anything within 1e-7 of zero counted as zero.
        if (left < 0 || IsNull(left))
            throw new Exception("ln этого числа не существует : " + left);//функция не определенна
        return Math.Log(left);
    }

    // f
    static public double CG_pi(double left, double right)
    {
        // Constants ignore both arguments; Calculator calls them with (0, 0).
        return Math.PI;
    }
    static public double CG_e(double left, double right)
    {
        return Math.E;
    }

    /// <summary>
    /// Builds the rule text printed by the "rool" command.
    /// </summary>
    static public string Help()
    {
        StringBuilder ret = new StringBuilder();

        ret.Append("Выражение может содержать скобки, если иx нет, то они раставляются автоматически, используя приоритет функций, который описан в слудующем порядке :\n");
        ret.Append("X - какое либо выражение, f - функция \n");

        ret.Append("бинарные операторы вида ( (X) f (X) ): \n");
        ret.Append("plus: \"+\"\n");
        ret.Append("minus: \"-\"\n");
        ret.Append("multiply: \"*\"\n");
        ret.Append("divide: \"/\"\n");

        ret.Append("унарные операторы вида ( f (X) ): \n");
        ret.Append("plus: \"+\"\n");
        ret.Append("minus: \"-\"\n");
        ret.Append("cos: \"cos\"\n");
        ret.Append("sin: \"sin\"\n");
        ret.Append("tg: \"tg\"\n");
        ret.Append("ctg: \"ctg\"\n");
        ret.Append("ln: \"ln\"\n");

        ret.Append("бинарные операторы вида ( f ( (X), (X) ) ): \n");
        ret.Append("pow: \"pow\", 1 - основание, 2 - степень\n");
        ret.Append("log: \"log\", 1 - основание, 2 - забыл\n");

        ret.Append("операторы вида (f),или подругому - константы : \n");
        ret.Append("pi: \"pi\" = 3.1415926535\n");
        ret.Append("e: \"e\" = 2.7182818284\n");

        ret.Append("Число с плавающей точкой должно содержать как минимум одну цифру (либо в целой, либо в дробной части)\n");

        return ret.ToString();
    }

    /// <summary>
    /// Common signature of every CG_ method, so a tree node can hold any of them.
    /// </summary>
    public delegate double OperatorItem(double left, double right);
}
class CMain
{
    static void Main(string[] args)
    {
        Program pg = new Program();
        pg.StartCalculator();
    }
}
/// <summary>
/// Order matters: CodeName is indexed by these values, and CTreeMaker tests the contiguous groups
/// plus..divide, cos..ln and pow..log. CTreeMaker also tries operators from plus upward as loosest
/// first, and treats any type above divide as an operand when grouping minus and divide.
/// </summary>
enum CI
{
    plus = 0,
    minus,
    multiply,
    divide,
    cos,
    sin,
    tg,
    ctg,
    ln,
    pow,
    log,
    pi,
    e,
    bracket_left,
    comma,
    bracket_right,
    unknown,
    data
}
/// <summary>
/// q_oi holds the current state method. A state either consumes the character and returns true, or
/// switches state and returns false so that the new state sees the same character.
/// </summary>
class CAnalyzer
{
    /// <summary>
    /// Данная делегация анализирует очередной символ кода
    /// </summary>
    /// <returns> false если надо анализировать тот же символ, true - иначе</returns>
    private delegate bool OperatorItem(char c);

    /// <summary>
    /// Count of open brackets not yet closed; q0 rejects it going negative and Analyzer rejects it
    /// being nonzero at the end.
    /// </summary>
    private int num_bracket;//количество скобок
    private int num_pos; // номер позиции в Code
    private OperatorItem q_oi;
    /// <summary>
    /// Text of the word or number being read; cleared when a new one starts.
    /// </summary>
    private StringBuilder str_temp;

    private ArrayList codeItems;
    /// <summary>
    /// Файл проводит анализ кода и выдает массив со словами
    /// </summary>
    /// <param name="code">код программы (прогарамма - пол строки)</param>
    /// <returns>массив описывающий тип операций та их значения </returns>
    public ArrayList Analyzer(string code)  
    {
        // инициализация состояний(поочереди)
        q_oi = new OperatorItem(q0);
        num_bracket = 0;

        str_temp = new StringBuilder();
        codeItems = new ArrayList();

        num_pos = 0;
        // The position advances only when a state consumed the character.
        while (num_pos < code.Length)
            if (q_oi(code[num_pos]))
                num_pos++;

        // The final '\0' flushes a word or number still being read; a lone "." still waiting for
        // its digit throws here.
        q_oi('\0');

        if (num_bracket != 0)
            throw new Exception("не верно раставленны скобки, лишних : " + num_bracket);

        // Extra zero token after the real ones; CTreeMaker.CreateTree builds from the first Count
        // - 1 items, so this one stays outside the tree.
        codeItems.Add(new CCodeItem("0.0", (int)CI.data));

        return codeItems;
    }


    private bool q0(char c)
    {
        switch (c)
        {
            case ' ':
            case '\t':
            case '\r':
            case '\n':
                return true;
            // A number that starts with '.' gets a "0" in front, so ".5" becomes "0.5"; a digit
            // must follow.
            case '.':
                str_temp.Remove(0, str_temp.Length);
                str_temp.Append('0');
                str_temp.Append('.');
                q_oi = new OperatorItem(qNUM_after_leading_dot);
                return true;
            case '(':
                codeItems.Add(new CCodeItem(c.ToString(), (int)CI.unknown));
                num_bracket++;
                return true;
            case ')':
                num_bracket--;
                if (num_bracket < 0)
                    throw new Exception("не верно раставленны скобки, лишних : " + num_bracket);
                codeItems.Add(new CCodeItem(c.ToString(), (int)CI.unknown));
                return true;
            case '+':
            case '-':
            case '*':
            case '/':
            case ',':
                codeItems.Add(new CCodeItem(c.ToString(), (int)CI.unknown));
                return true;
            case '\0':      // конец кода
                return false;

            default:
                if ('0' <= c && c <= '9')
                {
                    str_temp.Remove(0, str_temp.Length);
                    q_oi = new OperatorItem(qNUM_until);
                    // Returns false so that qNUM_until also receives this first digit.
                    return false;
                }
                else if ('a' <= c && c <= 'z' || 'A' <= c && c <= 'Z' || c == '_')
                {
                    str_temp.Remove(0, str_temp.Length);
                    q_oi = new OperatorItem(qABC);
                    return false;
                }
                else
                    throw new Exception("не известный символ : '" + c + "'");
        }
    }
    /// <summary>
    /// Reads only letters and underscores, so in "pow5" the word ends at the digit, giving pow and
    /// then 5.
    /// </summary>
    private bool qABC(char c)
    {
        if ('a' <= c && c <= 'z' || 'A' <= c && c <= 'Z' || c == '_')
        {
            str_temp.Append(c);

            return true;
        }
        // заносим слово
        codeItems.Add(new CCodeItem(str_temp.ToString(), (int)CI.unknown));

        // The character that ended the word is not consumed; q0 handles it next.
        q_oi = new OperatorItem(q0);
        return false;
    }
    private bool qNUM_until(char c)
    {
        if ('0' <= c && c <= '9')
        {
            str_temp.Append(c);
            return true;
        }
        else if (c == '.')
        {
            str_temp.Append(c);
            q_oi = new OperatorItem(qNUM_after);
            return true;
        }
        codeItems.Add(new CCodeItem(str_temp.ToString(), (int)CI.data));
        q_oi = new OperatorItem(q0);
        return false;

    }
    /// <summary>
    /// A second '.' ends the number and q0 starts a new one there, so "1.2.3" becomes 1.2 and 0.3.
    /// </summary>
    private bool qNUM_after(char c)
    {
        if ('0' <= c && c <= '9')
        {
            str_temp.Append(c);
            return true;
        }
        codeItems.Add(new CCodeItem(str_temp.ToString(), (int)CI.data));
        q_oi = new OperatorItem(q0);
        return false;
    }
    private bool qNUM_after_leading_dot(char c)
    {
        if ('0' <= c && c <= '9')
        {
            str_temp.Append(c);
            q_oi = new OperatorItem(qNUM_after);
            return true;
        }
        // Reached for input such as ". 5", where no digit directly follows the dot.
        throw new Exception("Число с плавающей точкой должно содержать как минимум одну цифру (либо в целой, либо в дробной части)");
    }
}
