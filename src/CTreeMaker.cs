/*
 * Turns an expression string into a binary tree of CMathTreeItem nodes. CreateTree tokenizes the
 * text with CAnalyzer and stores the tokens in codeItems, which every helper reads through GetCI,
 * so CreateTree must run first. CreateVertex strips enclosing brackets with DelBrackets, asks
 * FindOperator for the loosest-binding operator at bracket depth zero, and recurses on the token
 * ranges on each side of it. pow and log also use FindComma to split their two arguments. Ranges
 * are half-open [ot, to), and an empty range yields a null child.
 */
using System;
using System.Collections;

class CTreeMaker
{
    private ArrayList codeItems;

    public CMathTreeItem CreateTree(string code)
    {
        CAnalyzer cAnalyzer = new CAnalyzer();
        codeItems = cAnalyzer.Analyzer(code);

        CMathTreeItem root = null;

        // The range ends at Count - 1, leaving out the extra zero item that CAnalyzer.Analyzer
        // appends after the real tokens.
        CreateVertex(ref root, 0, codeItems.Count - 1);

        return root;
    }

    

    /// <summary>
    /// Builds the subtree for tokens [ot, to) into root; children are checked after recursion, so a
    /// missing operand surfaces as an exception.
    /// </summary>
    private void CreateVertex(ref CMathTreeItem root, int ot, int to)   // [ )
    {
        // An empty range gives a null child, which the plus and minus cases read as a unary sign
        // and the other cases reject.
        if (to == ot)
        {
            root = null;
            return;
        }
        if (to < ot)
        {
            throw new Exception("не верный оператор : \"" + GetCI(to).ToString() + "\" под номером " + to);
        }

        // убирает скобки которые ничего не ограничивают
        while (DelBrackets(ref ot, ref to)); 

        int type, position;
        // For a one-token range, position is that token itself, which is how numbers, pi and e
        // reach the leaf branches.
        FindOperator(out type, out position, ot, to);

        // These range tests rely on the CI order: pow and log, cos through ln, and plus through
        // divide are each contiguous.
        if (type >= (int)CI.pow && type <= (int)CI.log)     // бинарные функции вида f(x,x)
        {
            position += 1;          // переносим указатель на скобку

            // One pair is removed only if the bracket after the name closes at the end of the
            // range; for pow(2,3) the arguments become 2 , 3 and to moves before the closing
            // bracket.
            DelBrackets(ref position, ref to); // убираем возможную скобку

            // распологаем запятую между ними
            int comma = 0;
            FindComma(out comma, position, to);

            root = new CMathTreeItem();
            // левая часть до запятой
            CreateVertex(ref root.left, position, comma);

            // правая часть после запятой
            CreateVertex(ref root.right, comma + 1, to);

            switch (type)
            {
                case (int)CI.pow:
                    root.cmo_oi = CMathOperator.CG_pow;
                    break;
                case (int)CI.log:
                    root.cmo_oi = CMathOperator.CG_log;
                    break;
            }
            if (root.left == null || root.right == null)
                throw new Exception("не верный бинарный оператор функции : " + GetCI(position - 1).ToString());
        }
        else
            if (type >= (int)CI.cos && type <= (int)CI.ln)  // унарные функции вида f(x)
            {
                // The argument runs from after the name to the end of the range. In "cos 0 + 1"
                // the plus is split off first, so cos gets only 0 and the result is 2.
                root = new CMathTreeItem();

                CreateVertex(ref root.left, position + 1, to);

                switch (type)
                {
                    case (int)CI.cos:
                        root.cmo_oi = CMathOperator.CG_cos;
                        break;
                    case (int)CI.sin:
                        root.cmo_oi = CMathOperator.CG_sin;
                        break;
                    case (int)CI.tg:
                        root.cmo_oi = CMathOperator.CG_tg;
                        break;
                    case (int)CI.ctg:
                        root.cmo_oi = CMathOperator.CG_ctg;
                        break;
                    case (int)CI.ln:
                        root.cmo_oi = CMathOperator.CG_ln;
                        break;
                }
                if (root.left == null)
                    throw new Exception("не верный унарный оператор функции : " + GetCI(position).ToString());
            }
            else
                if (type >= (int)CI.plus && type <= (int)CI.divide) // бинарные операторы вида x f x
                {
                    // Trace of "+10---15": the plus at index 0 is found first with an empty left
                    // side, so it becomes unary plus over 10 - (-(-15)), which gives -5.
                    root = new CMathTreeItem();

                    // левая часть до знака операции
                    CreateVertex(ref root.left, ot, position);

                    // правая часть после знака операции
                    CreateVertex(ref root.right, position + 1, to);

                    switch (type)
                    {
                        case (int)CI.plus:
                            if (root.left == null)
                                root.cmo_oi = CMathOperator.CG_unar_plus;
                            else
                                root.cmo_oi = CMathOperator.CG_plus;
                            break;
                        case (int)CI.minus:
                            if (root.left == null)
                                root.cmo_oi = CMathOperator.CG_unar_minus;
                            else
                                root.cmo_oi = CMathOperator.CG_minus;
                            break;
                        case (int)CI.multiply:
                            // Multiply and divide have no unary form: in "10 + * 10" the right
                            // side of the plus starts with *, whose left range is empty.
                            if (root.left == null)
                                throw new Exception("не верный унарный оператор функции : " + GetCI(position).ToString());
                            root.cmo_oi = CMathOperator.CG_multiply;
                            break;
                        case (int)CI.divide:
                            if (root.left == null)
                                throw new Exception("не верный унарный оператор функции : " + GetCI(position).ToString());
                            root.cmo_oi = CMathOperator.CG_divide;
                            break;
                    }
                    if (root.right == null)
                        throw new Exception("не верный унарный оператор функции : " + GetCI(position).ToString());
                }
                else if (type == (int)CI.data)
                {
                    root = new CMathTreeItem();
                    // A number leaf keeps cmo_oi null, which Calculator reads as returning data.
                    root.data = GetCI(position).data;
                }
                else if (type == (int)CI.pi)
                {
                    root = new CMathTreeItem();
                    root.cmo_oi = CMathOperator.CG_pi;
                }
                else if (type == (int)CI.e)
                {
                    root = new CMathTreeItem();
                    root.cmo_oi = CMathOperator.CG_e;
                }
                else
                    throw new Exception("не верный оператор : " + GetCI(position).ToString());
    }
    private CCodeItem GetCI(int num)
    {
        return (CCodeItem)codeItems[num];
    }
    /**
        возвращает тип оператора с наименьшим приоритетом в области от to до ot - выходные данные type, position
     */
    private void FindOperator(out int type, out int position, int ot, int to)
    {
        // Any single token lands here whatever its type; CreateVertex then decides whether it is
        // valid.
        if(to - ot == 1)                    // данные и унарные вызовы f(x)
        {
            type = GetCI(ot).type;
            position = ot;
            return;
        }
        int count_bracket = 0;
        // Types are tried in CI order, loosest binding first: plus, minus, multiply, divide, the
        // unary functions, then pow and log. Since plus precedes minus, "10 - 5 + 2" splits at the
        // plus into (10 - 5) + 2 = 7.
        for (int i = (int)CI.plus; i <= (int)CI.log; i++)
        {
            count_bracket = 0;
            position = -1;
            // Scans left to right and takes the first match. Minus and divide group from the left,
            // so for them a later match that follows an operand (the token before it is not one of
            // + - * /) takes its place: "10 - 5 - 2" splits at the last minus, giving (10 - 5) - 2 = 3.
            for (int j = ot; j < to; j++)
            {
                if (GetCI(j).type == (int)CI.bracket_left)
                    count_bracket++;
                else
                    if (GetCI(j).type == (int)CI.bracket_right)
                        count_bracket--;
                // Only depth-zero tokens count, so operators inside brackets or inside a
                // function's arguments are left to deeper calls.
                if (count_bracket == 0)
                    if (GetCI(j).type == i)
                    {
                        if (position < 0 || GetCI(j - 1).type > (int)CI.divide)
                            position = j;
                        if (i != (int)CI.minus && i != (int)CI.divide)
                            break;
                    }
            }
            if (position >= 0)
            {
                type = i;
                return;
            }
        }
        // Reached when two or more tokens contain no operator at depth zero, as with "2.0 1.0".
        throw new Exception("не найден оператор от: " + ot + " до " + to);
    }
    /// <summary>
    /// Ищет запятую в массиве от ot до to за пределами функций. Находит первую входящщую в выражения
    /// </summary>
    private void FindComma(out int comma, int ot, int to)
    {
        int count_bracket = 0;
        for (int i = ot; i < to; i++)
        {
            if (GetCI(i).type == (int)CI.bracket_left)
                count_bracket++;
            else
                if (GetCI(i).type == (int)CI.bracket_right)
                    count_bracket--;
            // In pow(pow(2,3),2) the inner comma is inside brackets and skipped, so the split
            // falls before the final 2.
            if (count_bracket == 0)
                if (GetCI(i).type == (int)CI.comma)
                {
                    comma = i;
                    return;
                }
        }
        throw new Exception("не верный бинарный оператор : " + GetCI(ot - 1).ToString() + " не найдена запятая");
    }
    /// <summary>
    /// Функция убирает закрывающиеся скобки по краям - т.е. скобки которые не раздельны
    /// </summary>
    /// <returns>true - были скобки, false - скобок не было и массив неизменен</returns>
    private bool DelBrackets(ref int ot, ref int to)  
    {                                                                       // [ )       
        // The outer pair goes only when the "(" at ot closes at to - 1. For "(1+2)*(3+4)" the
        // count reaches zero inside the loop and nothing changes, while "((1+2))" loses one pair
        // per call.
        if (GetCI(ot).type == (int)CI.bracket_left && GetCI(to - 1).type == (int)CI.bracket_right)
        {
            int count_bracket = 1;
            for (int j = ot + 1; j < to - 1; j++)
            {
                if (GetCI(j).type == (int)CI.bracket_left)
                    count_bracket++;
                if (GetCI(j).type == (int)CI.bracket_right)
                    count_bracket--;
                if (count_bracket == 0)
                    return false;
            }
            ot = ot + 1;
            to = to - 1;
            return true;
        }
        return false;
    }
}
