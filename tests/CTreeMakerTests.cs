/*
 * Checks the expression parser and evaluator end to end: each case builds a tree from a string
 * with CreateTree and evaluates it with Calculator. One theory compares numeric results, and the
 * other expects a plain Exception whose message contains a given fragment.
 */
using System;
using Xunit;

public class CTreeMakerTests
{
    /// <summary>
    /// Builds a new CTreeMaker for each expression, then evaluates the returned tree.
    /// </summary>
    static double Calculate(string code)
    {
        return new CTreeMaker().CreateTree(code).Calculator();
    }

    /// <summary>
    /// Covers precedence, left associativity ("10-5-2" is (10-5)-2 = 3, not 10-(5-2) = 7), stacked
    /// unary signs ("+10---15" gives -5), calls with and without parentheses, constants and a sum
    /// beyond the int range.
    /// </summary>
    [Theory]
    [InlineData("1+2*3", 7)]
    [InlineData("(1+2)*3", 9)]
    [InlineData("((2))", 2)]
    [InlineData("(1+1)*(2+1)", 6)]
    [InlineData("+5", 5)]
    [InlineData("-(2+3)", -5)]
    [InlineData("sin(0) + cos 0", 1)]
    [InlineData("ln(e) * 2", 2)]
    [InlineData("pow(2, 1+2)", 8)]
    [InlineData("pow5.5,2", 30.25)]
    [InlineData("log(8,2)", 3)]
    [InlineData("pi", Math.PI)]
    [InlineData("e", Math.E)]
    [InlineData("0. + .5", 0.5)]
    [InlineData("12.25", 12.25)]
    [InlineData("10-5-2", 3)]
    [InlineData("-5-3", -8)]
    [InlineData("8/4/2", 1)]
    [InlineData("10--5", 15)]
    [InlineData("+10---15", -5)]
    [InlineData("-2*3", -6)]
    [InlineData("1-2*3-4", -9)]
    [InlineData("10 - 5 + 2 - 1", 6)]
    [InlineData("pow(0,2)", 0)]
    [InlineData("pow(-2,0)", 1)]
    [InlineData("3000000000+1", 3000000001)]
    public void Evaluates(string code, double expected)
    {
        // Precision 9 rounds both values to nine decimal places before comparing, so results such
        // as Math.PI need not match bit for bit.
        Assert.Equal(expected, Calculate(code), 9);
    }

    /// <summary>
    /// In the bracket cases the reported surplus is signed: 1 for an unclosed "(" and -1 for an
    /// extra ")".
    /// </summary>
    [Theory]
    [InlineData("10/0", "делить на ноль нельзя")]
    [InlineData("fig + 10", "не известный оператор : \"fig\"")]
    [InlineData("2 # 3", "не известный символ : '#'")]
    [InlineData("(1+2", "не верно раставленны скобки, лишних : 1")]
    [InlineData("1+2)", "не верно раставленны скобки, лишних : -1")]
    [InlineData(".", "Число с плавающей точкой должно содержать")]
    [InlineData("tg(pi/2)", "tg этого числа не существует")]
    [InlineData("ctg 0", "ctg этого числа не существует")]
    [InlineData("ln(0)", "ln этого числа не существует")]
    [InlineData("log(8,1)", "log(8,1) не существует")]
    [InlineData("pow(-4, 0.5)", "Корень извлечь из отрицательного числа нельзя")]
    [InlineData("10 + * 10", "не верный унарный оператор функции : *")]
    [InlineData("1 -", "не верный унарный оператор функции : -")]
    [InlineData("sin", "не верный унарный оператор функции : sin")]
    [InlineData("pow(, 2)", "не верный бинарный оператор функции")]
    [InlineData("pow(2)", "не найдена запятая")]
    [InlineData("2.0 1.0", "не найден оператор")]
    public void RejectsWithItsMessage(string code, string message)
    {
        // Assert.Throws demands exactly System.Exception, so a thrown subclass fails the test.
        Exception e = Assert.Throws<Exception>(() => Calculate(code));
        // This is a substring match, so a case like "." can give only the leading part of a longer
        // message.
        Assert.Contains(message, e.Message);
    }
}
