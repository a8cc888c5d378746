/*
 * Parses and evaluates small text expressions against simulation objects. Tokenize splits a string
 * into operand strings, StaticString operator and parenthesis tokens, and Function or Variable
 * objects built from $Name(args) sequences through the Functions registry. InfixTransform reorders
 * those tokens from infix into postfix order using the precedence table. Execute walks the postfix
 * array on the context's stack, applies operator delegates, evaluates functions and resolves
 * variables from the context. The static constructor fills the operator and function tables before
 * first use, and the precedence table and the delegate table list the same eighteen operator
 * names.
 */
namespace Cyrotor.Unity.Simulation.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using UnityEngine;
    using Cyrotor;
    using Cyrotor.Path;

    /// <summary>
    /// All logic is static; the nested Function subclasses are the objects that Tokenize embeds in
    /// token arrays and that Execute evaluates on each run.
    /// </summary>
    public abstract class Interpreter
    {
        /// <summary>
        /// Receives the text between the parentheses of a $Name(...) sequence and returns the
        /// object that represents it; every parser registered here builds a Function subclass.
        /// </summary>
        public delegate object FunctionParser(string token);

        /// <summary>
        /// Binary operator delegate over boxed values; the unary "not" is called with a null left
        /// operand.
        /// </summary>
        private delegate object Operator(object left, object right);

        /// <summary>
        /// Registry keyed by the identifier between '$' and '('. ParseEscapeSequence and
        /// FunctionLink both look names up here. An identifier that is not registered turns the
        /// sequence into a Variable instead of a function.
        /// </summary>
        public static Dictionary<StaticString, Interpreter.FunctionParser> Functions = new Dictionary<StaticString, Interpreter.FunctionParser>();

        /// <summary>
        /// A higher number binds tighter. For example "1+2*3" becomes 1 2 3 * + because '*' (5)
        /// outranks '+' (4), and "agtb and clt d" groups as (a gt b) and (c lt d) because
        /// comparisons (2) outrank "and" (1), which outranks "or" (0).
        /// </summary>
        private static Dictionary<StaticString, int> operatorsByPrecedence = new Dictionary<StaticString, int>
        {
            { (StaticString)"+", 4 },
            { (StaticString)"-", 4 },
            { (StaticString)"^", 5 },
            { (StaticString)"*", 5 },
            { (StaticString)"/", 5 },
            { (StaticString)"min", 3 },
            { (StaticString)"max", 3 },

            { (StaticString)"gt", 2 },
            { (StaticString)"ge", 2 },
            { (StaticString)"lt", 2 },
            { (StaticString)"le", 2 },
            { (StaticString)"eq", 3 },
            { (StaticString)"ne", 3 },
            { (StaticString)"not", 3 },
            { (StaticString)"andnot", 1 },
            { (StaticString)"and", 1 },
            { (StaticString)"or", 0 },
            { (StaticString)"ornot", 0 },
        };

        /// <summary>
        /// Maps each operator name to its delegate; Execute uses it to decide whether a
        /// StaticString token is applied or pushed as a value, and FunctionPropertyFilteredCount
        /// reads it for its comparison.
        /// </summary>
        private static Dictionary<StaticString, Operator> operators = new Dictionary<StaticString, Operator>();

        /// <summary>
        /// Compared against the single-character tokens Tokenize emits for '(' and ')'.
        /// </summary>
        private static StaticString leftParenthesis = new StaticString("(");

        private static StaticString rightParenthesis = new StaticString(")");

        /// <summary>
        /// Runs once, before any static member is used, so both tables are ready by the time the
        /// first expression is tokenized or executed.
        /// </summary>
        static Interpreter()
        {
            operators.Add((StaticString)"not", OperatorNot);
            operators.Add((StaticString)"and", OperatorAnd);
            operators.Add((StaticString)"or", OperatorOr);
            operators.Add((StaticString)"andnot", OperatorAndNot);
            operators.Add((StaticString)"ornot", OperatorOrNot);
            operators.Add((StaticString)"gt", OperatorGt);
            operators.Add((StaticString)"ge", OperatorGe);
            operators.Add((StaticString)"lt", OperatorLt);
            operators.Add((StaticString)"le", OperatorLe);
            operators.Add((StaticString)"eq", OperatorEq);
            operators.Add((StaticString)"ne", OperatorNe);
            operators.Add((StaticString)"+", OperatorAdd);
            operators.Add((StaticString)"-", OperatorSub);
            operators.Add((StaticString)"*", OperatorMult);
            operators.Add((StaticString)"/", OperatorDiv);
            operators.Add((StaticString)"^", OperatorPow);
            operators.Add((StaticString)"min", OperatorMin);
            operators.Add((StaticString)"max", OperatorMax);
            // Function parsers are registered here so that a $Name(...) sequence can be recognized
            // on the first call to Tokenize.
            InitializeFunctions();
        }

        /// <summary>
        /// Each parser wrapper only forwards the argument text to the matching constructor; an
        /// exception thrown by a constructor on malformed arguments is caught and logged by
        /// Tokenize, which then returns null.
        /// </summary>
        private static object FunctionParserCount(string token)
        {
            return new FunctionCount(token);
        }

        private static object FunctionParserPath(string token)
        {
            return new FunctionPath(token);
        }

        private static object FunctionParserDescriptor(string token)
        {
            return new FunctionDescriptor(token);
        }

        private static object FunctionParserHasDescriptor(string token)
        {
            return new FunctionHasDescriptor(token);
        }

        private static object FunctionParserProperty(string token)
        {
            return new FunctionProperty(token);
        }

        private static object FunctionParserLink(string token)
        {
            return new FunctionLink(token);
        }

        private static object FunctionParserLinkProperty(string token)
        {
            return new FunctionLinkProperty(token);
        }

        private static object FunctionParserPropertyFilteredCount(string token)
        {
            return new FunctionPropertyFilteredCount(token);
        }

        private static object FunctionParserSumProperty(string token)
        {
            return new FunctionSumProperty(token);
        }

        private static object FunctionParserMaxProperty(string token)
        {
            return new FunctionMaxProperty(token);
        }

        private static object FunctionParserMinProperty(string token)
        {
            return new FunctionMinProperty(token);
        }

        /// <summary>
        /// These names are the identifiers accepted after '$'; for example "$Count(path)" builds a
        /// FunctionCount from the text "path".
        /// </summary>
        private static void InitializeFunctions()
        {
            Functions.Add((StaticString)"Count", FunctionParserCount);
            Functions.Add((StaticString)"Path", FunctionParserPath);
            Functions.Add((StaticString)"Property", FunctionParserProperty);
            Functions.Add((StaticString)"Descriptor", FunctionParserDescriptor);
            Functions.Add((StaticString)"HasDescriptor", FunctionParserHasDescriptor);
            Functions.Add((StaticString)"Link", FunctionParserLink);
            Functions.Add((StaticString)"LinkProperty", FunctionParserLinkProperty);
            Functions.Add((StaticString)"PropertyFilteredCount", FunctionParserPropertyFilteredCount);
            Functions.Add((StaticString)"SumProperty", FunctionParserSumProperty);
            Functions.Add((StaticString)"MaxProperty", FunctionParserMaxProperty);
            Functions.Add((StaticString)"MinProperty", FunctionParserMinProperty);
        }

        /// <summary>
        /// Indicates whether the expression has an escape sequence from the specified position.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="startIndex">The start index to search from.</param>
        /// <returns></returns>
        public static bool HasEscapeSequence(string expression, int startIndex)
        {
            // True when any '$' appears at or after startIndex; string.IndexOf throws if
            // startIndex is past the end of the string.
            return expression.IndexOf("$", startIndex) >= 0;
        }

        /// <summary>
        /// Accepts only the ASCII range 'a' to 'z'; uppercase letters and digits give false.
        /// </summary>
        public static bool IsAlpha(char character)
        {
            return 'a' <= character && 'z' >= character;
        }

        /// <summary>
        /// Indicates whether a character is a number.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns></returns>
        public static bool IsNumber(char character)
        {
            // ASCII digits only; '.' and '-' are not digits, so Tokenize handles the decimal point
            // itself and a leading minus becomes an operator token.
            return character >= '0' && character <= '9';
        }

        /// <summary>
        /// Indicates whether a character is an escape sequence.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns></returns>
        public static bool IsEscapeSequence(char character)
        {
            // A '$' starts a function call or variable reference, which ParseEscapeSequence reads.
            return character == '$';
        }

        /// <summary>
        /// Executes the specified expression.
        /// </summary>
        /// <param name="rpn">The expression in reverse polish notation.</param>
        /// <param name="context">The interpreter context.</param>
        /// <returns>The result of the computation.</returns>
        public static object Execute(object[] rpn, InterpreterContext context)
        {
            // http://en.wikipedia.org/wiki/Reverse_Polish_notation
            try
            {
                // Thrown inside the try, so a null program is logged and yields false rather than
                // reaching the caller.
                if (rpn == null)
                {
                    throw new ArgumentNullException("rpn");
                }

                // An empty program evaluates to false.
                if (rpn.Length == 0)
                {
                    return false;
                }

                // The stack belongs to the context and is reused across runs; clearing it keeps
                // values left by an earlier run out of this one. Two evaluations sharing one
                // context also share this stack.
                Stack<object> stack = context.Stack;
                stack.Clear();

                object token = null;

                for (int i = 0; i < rpn.Length; i++)
                {
                    token = rpn[i];
                    // A null slot is thrown and caught by the outer handler, so the whole
                    // evaluation yields false.
                    if (token == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // Only StaticStrings found in the operator table are applied. Other
                    // StaticStrings, such as a bare word, fall through and are pushed as values.
                    if (token is StaticString)
                    {
                        Operator op;
                        StaticString strtoken = token as StaticString;
                        operators.TryGetValue(strtoken, out op);
                        if (op != null)
                        {
                            // "not" pops a single operand. With an empty stack it falls to the
                            // two-operand branch, finds too few values and throws.
                            if (op == OperatorNot && 1 <= stack.Count)
                            {
                                object right = stack.Pop();
                                object evalNot = op(null, right);
                                stack.Push(evalNot);
                            }
                            else if (2 <= stack.Count)
                            {
                                object right = stack.Pop();
                                object left = stack.Pop();

                                // A missing value counts as 0. For example, a Property function
                                // that returns null for an absent property compares as 0 in
                                // "$Property(Gold)gt0".
                                right = right ?? (object)0;
                                left = left ?? (object)0;

                                // If an operator throws, for example when a string such as 'abc'
                                // cannot be converted to float, the error is logged and nothing is
                                // pushed. The stack is then two values shorter for the tokens that
                                // follow.
                                try
                                {
                                    object evalTokens = op(left, right);
                                    stack.Push(evalTokens);
                                }
                                catch (Exception e)
                                {
                                    Diagnostics.LogError("Interperter has encountered an error while parsing operation: '{1}' {2} '{3}': {0}\n", e, left, op.GetType(), right);
                                }
                            }
                            else
                            {
                                // Too few operands for a binary operator; the outer handler logs
                                // this and returns false.
                                throw new InvalidOperationException("token = " + token);
                            }
                            // The token was consumed as an operator, so the value handling below
                            // is skipped.
                            continue;
                        }
                    }

                    if (token is Function)
                    {
                        Function function = token as Function;
                        // Functions are evaluated anew on every run against the current context,
                        // so one token array can be executed repeatedly with different contexts.
                        stack.Push(function.Evaluate(context));
                    }
                    else if (token is Variable)
                    {
                        Variable variable = token as Variable;
                        // A variable known to the context is replaced by its value. Otherwise its
                        // key string itself is pushed, so "$x(Name)" with no "Name" in the context
                        // behaves like the literal 'Name'.
                        if (context.Contains(variable.Key))
                        {
                            stack.Push(context.Get(variable.Key));
                        }
                        else
                        {
                            stack.Push(variable.Key);
                        }
                    }
                    else
                    {
                        // Plain strings from the tokenizer, such as numbers and quoted text, stay
                        // strings here; they become numbers only when an operator converts them
                        // with the invariant culture.
                        stack.Push(token);
                    }
                }

                // Only the top value is the result; anything left beneath it is ignored.
                if (stack.Count != 0)
                {
                    object result = stack.Pop();

                    // A string result is turned into a bool or a float where it parses. For
                    // example "true" becomes true and "2.5" becomes 2.5f; any other string is
                    // returned unchanged.
                    if (result is string || result is StaticString)
                    {
                        bool bResult;
                        // bool.TryParse ignores case, so "True" and "TRUE" both give true.
                        if (bool.TryParse(result.ToString(), out bResult))
                        {
                            return bResult;
                        }

                        float fResult;
                        // Tried after the bool parse, so "true" never reaches this line; a lone
                        // number such as "7" returns 7f.
                        if (float.TryParse(result.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out fResult))
                        {
                            return fResult;
                        }
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                // Every failure during execution, including the null checks above, is reported to
                // the caller as false, so callers cannot tell a failure from a false result.
                Diagnostics.LogError("Error while executing the rpn. Exception:\n{0}", e);

                return false;
            }

            // Reached when the stack ends up empty, for example after failed operators consumed
            // their operands.
            return false;
        }

        /// <summary>
        /// Convenience overload: tokenize, then reorder. Tokenize throws on a null expression and
        /// returns null when scanning fails, and that null is passed through.
        /// </summary>
        public static object[] InfixTransform(string expression)
        {
            object[] infix = Tokenize(expression);

            if (infix != null)
            {
                return InfixTransform(infix);
            }

            return null;
        }

        /// <summary>
        /// Converts infix tokens into postfix order. Operands go straight to the output, and
        /// operators wait on a stack until an operator of equal or lower precedence or a closing
        /// parenthesis releases them. For example "5-2-1" becomes 5 2 - 1 -, so equal precedence
        /// groups from the left.
        /// </summary>
        public static object[] InfixTransform(object[] tokens)
        {
            // Output order is the postfix program that Execute consumes.
            Queue<object> output = new Queue<object>();
            // Holds both pending operators and '(' markers; this local hides the static operator
            // table inside this method.
            Stack<StaticString> operators = new Stack<StaticString>();
            try
            {
                object token = null;
                for (int i = 0; i < tokens.Length; i++)
                {
                    token = tokens[i];
                    #region Token is string
                    // Operands: plain strings (numbers and quoted text), variables and functions.
                    if ((token is string) || (token is Variable) || (token is Function))
                    {
                        output.Enqueue(token);
                        continue;
                    }
                    #endregion

                    #region Token is not StaticString?
                    // Tokens of any other type are dropped without output.
                    if (!(token is StaticString))
                    {
                        continue;
                    }
                    #endregion

                    #region Token is an operator.
                    StaticString op = (StaticString)token;
                    // Before an operator is pushed, pending operators that bind at least as
                    // tightly are emitted. The loop stops at a '(' marker, because parentheses are
                    // not in the precedence table.
                    if (operatorsByPrecedence.ContainsKey(op))
                    {
                        while (operators.Count != 0 && operatorsByPrecedence.ContainsKey(operators.Peek()))
                        {
                            // "not" never releases anything, because it applies to the operand
                            // that follows it. For example "a and !b" becomes a b not and, while
                            // "!a and b" becomes a not b and, because "and" (1) releases the
                            // pending "not" (3).
                            if ((operators.Count > 0 && op != (StaticString)"not" && (operatorsByPrecedence[op] <= operatorsByPrecedence[operators.Peek()])))
                            {
                                StaticString o2 = (StaticString)operators.Pop();
                                output.Enqueue((object)o2);
                            }
                            else
                            {
                                break;
                            }
                        }
                        // The current operator waits until something of lower or equal precedence,
                        // a ')', or the end of the input releases it.
                        operators.Push(op);
                        continue;
                    }
                    #endregion

                    #region Token is left parenthesis.
                    // Acts as a barrier that stops the precedence loop until the matching ')'
                    // arrives.
                    if (op == leftParenthesis)
                    {
                        operators.Push((StaticString)op);
                        continue;
                    }
                    #endregion

                    #region Token is right parenthesis
                    if (op == rightParenthesis)
                    {
                        // Emits everything pushed since the matching '('. With no '(' the stack
                        // empties, the Pop on the next line throws, and the method returns null.
                        while ((operators.Count > 0) && (operators.Peek() != leftParenthesis))
                        {
                            output.Enqueue((object)operators.Pop());
                        }
                        // Discards the '(' marker itself; parentheses never reach the output.
                        operators.Pop();
                        continue;
                    }
                    #endregion

                    // A StaticString that is neither an operator nor a parenthesis, such as a bare
                    // word, is emitted as an operand; Execute later pushes it as a value.
                    output.Enqueue(token);
                }

                // Flushes the operators still pending at the end of the input.
                while ((operators.Count > 0) && operatorsByPrecedence.ContainsKey(operators.Peek()))
                {
                    output.Enqueue((object)operators.Pop());
                }

                // Copies the queue into an array in first-in order.
                object[] postfix = new object[output.Count];
                int j = 0;
                while (output.Count > 0)
                {
                    postfix[j] = output.Dequeue();
                    j++;
                }

                return postfix;
            }
            catch
            {
                // Any failure, such as an unmatched ')', yields null instead of a partial program.
                return null;
            }
        }

        /// <summary>
        /// Parses the escape sequence within the expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="index">The index.</param>
        /// <returns>An object reprensenting the escape sequence.</returns>
        public static object ParseEscapeSequence(string expression, ref int index)
        {
            // index points at the '$'. The first '(' after it and the first ')' after that bound
            // the arguments, so parentheses do not nest and argument text cannot contain ')'.
            int leftParenthesis = expression.IndexOf('(', index);
            // A missing '(' gives -1 here, and IndexOf with that start throws; Tokenize catches
            // it.
            int rightParenthesis = expression.IndexOf(')', leftParenthesis);
            // For "$Property(Empire:Gold)gt10" at index 0, '(' is at 9 and ')' at 21, so the
            // arguments are the 11 characters "Empire:Gold".
            string arguments = expression.Substring(leftParenthesis + 1, rightParenthesis - leftParenthesis - 1);
            // In the same example the identifier is the 8 characters from 1 to 8, "Property", and
            // index moves on to 22, where "gt" begins.
            StaticString functionIdentifier = (StaticString)expression.Substring(index + 1, leftParenthesis - index - 1);

            // Ensure that the index is passed to the end of the function call
            index = rightParenthesis + 1;

            // Determines whether the functionIdentifier is a function
            if (Functions.ContainsKey(functionIdentifier))
            {
                // A registered identifier builds the function from the argument text; its
                // constructor may throw on malformed arguments.
                return Functions[functionIdentifier](arguments);
            }

            // An unknown identifier yields a variable keyed by the argument text, and the
            // identifier itself is dropped; "$var(Count)" and "$x(Count)" give the same Variable.
            return new Interpreter.Variable(arguments);
        }

        /// <summary>
        /// Splits an expression into tokens.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>The tokens, or null if the expression could not be tokenized.</returns>
        public static object[] Tokenize(string expression)
        {
            // Thrown before the try, so a null expression reaches the caller instead of being
            // logged.
            if (expression == null)
            {
                throw new ArgumentNullException();
            }

            object[] tokens = null;

            try
            {
                List<object> result = new List<object>();

                // All whitespace is removed before scanning, including inside quoted strings, so
                // "'a b'" yields "ab" and "1 2" yields the single number "12".
                expression = expression.Replace(" ", string.Empty);
                expression = expression.Replace("\t", string.Empty);
                expression = expression.Replace("\n", string.Empty);
                expression = expression.Replace("\r", string.Empty);

                int i = 0;
                // Each branch below consumes at least one character, so the scan always moves
                // forward.
                while (i < expression.Length)
                {
                    // Escape Sequence
                    if (IsEscapeSequence(expression[i]))
                    {
                        // ParseEscapeSequence advances i past the closing ')'.
                        result.Add(ParseEscapeSequence(expression, ref i));
                        continue;
                    }

                    // Left/Right Parenthesis
                    if (expression[i] == '(' || expression[i] == ')')
                    {
                        // Each parenthesis becomes its own single-character StaticString, matching
                        // the markers InfixTransform compares against.
                        result.Add((object)new StaticString(expression.Substring(i++, 1)));
                        continue;
                    }

                    // Quoted string.
                    if (expression[i] == '\'')
                    {
                        // Text between single quotes becomes a plain string without the quotes;
                        // quotes cannot be escaped inside it.
                        int quoteEnd = expression.IndexOf('\'', i + 1);
                        if (quoteEnd != -1)
                        {
                            // An unclosed quote skips this and leaves the loop through the break
                            // below, and the tokens read before it are still returned.
                            result.Add((object)expression.Substring(i + 1, quoteEnd - i - 1));
                            i = quoteEnd + 1;
                            continue;
                        }

                        // this is an error.
                        break;
                    }

                    // Special case not operator.
                    if (expression[i] == '!')
                    {
                        // '!' is shorthand for the unary "not" operator.
                        result.Add((object)new StaticString("not"));
                        i++;
                        continue;
                    }

                    // General case
                    var p = i;

                    // Number
                    if (IsNumber(expression[i]))
                    {
                        // Digits, plus any '.' after the first character, form one number, so
                        // "3.14" is one token and ".5" is not read as a number. The text stays a
                        // string until an operator converts it.
                        while (i < expression.Length && (IsNumber(expression[i]) || ((i != p) && (expression[i] == '.'))))
                        {
                            i++;
                        }

                        // Numbers are emitted as plain strings, not StaticStrings, so
                        // InfixTransform treats them as operands.
                        result.Add((object)expression.Substring(p, i - p));
                        continue;
                    }

                    // Everything up to the next digit or one of the characters $()'! forms one
                    // word. So "10gt5" gives "10", "gt", "5", while "a+b" stays the single word
                    // "a+b". Operators between words need a digit, quote or parenthesis beside
                    // them to be split off.
                    while (i < expression.Length && ((!IsNumber(expression[i])) && ("$()'!".IndexOf(expression[i]) == -1)))
                    {
                        i++;
                    }

                    // Operator or Variable
                    result.Add((object)new StaticString(expression.Substring(p, i - p)));
                }

                // Only reached when scanning finished or stopped at an unclosed quote.
                tokens = result.ToArray();
            }
            catch (Exception e)
            {
                Diagnostics.LogError("[OptimizedInterpreter2] Tokenize: Exception caught:" + e.ToString());
                // Any exception during scanning, including one thrown by a function constructor,
                // yields null.
                return null;
            }
            return tokens;
        }

        /// <summary>
        /// Unary negation; Execute passes null as left.
        /// </summary>
        private static object OperatorNot(object left, object right)
        {
            Diagnostics.Assert(left == null);
            // Convert.ChangeType accepts "true" or "false" in any case for strings, and treats a
            // nonzero number as true. A numeric string such as "1" throws a FormatException, which
            // Execute's outer handler logs before returning false.
            return !(bool)Convert.ChangeType(right, typeof(bool));
        }

        private static object OperatorAnd(object left, object right)
        {
            // Both operands are already on the stack, so && only skips converting the right value,
            // not evaluating it.
            return (bool)Convert.ChangeType(left, typeof(bool)) && (bool)Convert.ChangeType(right, typeof(bool));
        }

        private static object OperatorOr(object left, object right)
        {
            return (bool)Convert.ChangeType(left, typeof(bool)) || (bool)Convert.ChangeType(right, typeof(bool));
        }

        private static object OperatorAndNot(object left, object right)
        {
            // a andnot b means a and (not b).
            return OperatorAnd(left, OperatorNot(null, right));
        }

        private static object OperatorOrNot(object left, object right)
        {
            // a ornot b means a or (not b).
            return OperatorOr(left, OperatorNot(null, right));
        }

        private static object OperatorEq(object left, object right)
        {
            // Because this stupid language takes "1"<"01111100111000100101110" for a valid expression, 
            // but on the other hand can't make a comparison between floats and strings...
            if ((left is float) || (right is float))
            {
                // A float on either side makes both sides floats, so 2f eq "2" is true, and this
                // check is made before the int check.
                return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) == (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
            }

            if ((left is int) || (right is int))
            {
                // With an int on either side, both sides are compared as ints; a string such as
                // "2.5" cannot be converted to int and throws.
                return (int)Convert.ChangeType(left, typeof(int), CultureInfo.InvariantCulture) == (int)Convert.ChangeType(right, typeof(int), CultureInfo.InvariantCulture);
            }

            // With no number on either side the values are compared with Equals, so the strings
            // "2" and "2.0" from the tokenizer are not equal here.
            return left.Equals(right);
        }

        private static object OperatorGe(object left, object right)
        {
            // The ordering comparisons convert both sides to float with the invariant culture. For
            // example "10gt9" compares 10f with 9f and gives true, while a non-numeric string
            // throws.
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) >= (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorGt(object left, object right)
        {
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) > (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorLe(object left, object right)
        {
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) <= (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorLt(object left, object right)
        {
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) < (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorNe(object left, object right)
        {
            // Because this stupid language takes "1"<"01111100111000100101110" for a valid expression, 
            // but on the other hand can't make a comparison between floats and strings...
            if ((left is float) || (right is float))
            {
                return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) != (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
            }
            if ((left is int) || (right is int))
            {
                return (int)Convert.ChangeType(left, typeof(int), CultureInfo.InvariantCulture) != (int)Convert.ChangeType(right, typeof(int), CultureInfo.InvariantCulture);
            }
            return !left.Equals(right);
        }

        private static object OperatorAdd(object left, object right)
        {
            // The arithmetic operators always return a boxed float, even for integer input; "1+2"
            // yields 3f.
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) + (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorSub(object left, object right)
        {
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) - (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorMult(object left, object right)
        {
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) * (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorDiv(object left, object right)
        {
            // A float division by zero gives infinity or NaN instead of throwing.
            return (float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture) / (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture);
        }

        private static object OperatorPow(object left, object right)
        {
            // Mathf.Pow works on floats, so "2^3" yields 8f.
            return Mathf.Pow((float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture), (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture));
        }

        private static object OperatorMin(object left, object right)
        {
            // min and max are binary operators written between their operands, for example "3min5"
            // yields 3f.
            return Math.Min((float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture), (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture));
        }

        private static object OperatorMax(object left, object right)
        {
            return Math.Max((float)Convert.ChangeType(left, typeof(float), CultureInfo.InvariantCulture), (float)Convert.ChangeType(right, typeof(float), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Holds the context key that Execute looks up when the token is reached.
        /// </summary>
        public class Variable
        {
            public Variable(string key)
            {
                this.Key = key;
            }

            public string Key { get; set; }
        }

        /// <summary>
        /// Execute calls the InterpreterContext overload, and nested evaluation (FunctionLink,
        /// FunctionHasDescriptor) calls the SimulationObject overload. Most subclasses forward the
        /// context's SimulationObject to the second overload.
        /// </summary>
        public abstract class Function
        {
            /// <summary>
            /// Evaluation with the full interpreter context, which can hold named values as well as
            /// the current simulation object.
            /// </summary>
            public abstract object Evaluate(InterpreterContext context);

            /// <summary>
            /// Evaluation against a simulation object alone, used when one function evaluates
            /// another.
            /// </summary>
            public abstract object Evaluate(SimulationObject context);
        }

        /// <summary>
        /// Counts the objects validated by a simulation path.
        /// </summary>
        public class FunctionCount : Function
        {
            /// <summary>
            /// Built once from the argument text and reused on every evaluation.
            /// </summary>
            private SimulationPath path;

            /// <summary>
            /// Initializes a new instance of the <see cref="FunctionCount"/> class.
            /// </summary>
            /// <param name="token">The token.</param>
            public FunctionCount(string token)
            {
                // The token itself is passed as the exception's parameter name.
                if (string.IsNullOrEmpty(token))
                {
                    throw new ArgumentNullException(token);
                }

                path = new SimulationPath(token);
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // The result is whatever CountValidatedObjects returns, for the objects the path
                // validates from the given object.
                return path.CountValidatedObjects(context, PathNavigatorSemantic.CheckValidity);
            }
        }

        /// <summary>
        /// Gets whether the specified object is validated by a simulation path.
        /// </summary>
        public class FunctionPath : Function
        {
            /// <summary>
            /// Built once from the argument text; Evaluate tests the given object against it.
            /// </summary>
            private SimulationPath path;

           /// <summary>
            /// Initializes a new instance of the <see cref="FunctionPath"/> class.
            /// </summary>
            /// <param name="token">The token.</param>
            public FunctionPath(string token)
            {
                if (string.IsNullOrEmpty(token))
                {
                    throw new ArgumentNullException(token);
                }
                
                path = new SimulationPath(token);
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // The result is whatever IsSimulationObjectValid returns for the given object and
                // path.
                return path.IsSimulationObjectValid(context, PathNavigatorSemantic.CheckValidity);
            }

        }

        /// <summary>
        /// Gets the name of the descriptor of the specified type, without the type prefix.
        /// </summary>
        public class FunctionDescriptor : Function
        {
            /// <summary>
            /// Descriptor type whose name prefix is stripped from the result.
            /// </summary>
            private StaticString descriptorType;

            /// <summary>
            /// Optional path that picks which object's descriptor is read; null means the context
            /// object itself.
            /// </summary>
            private SimulationPath simulationPath;
            /// <summary>
            /// Initializes a new instance of the <see cref="FunctionDescriptor"/> class.
            /// </summary>
            /// <param name="token">The token.</param>
            public FunctionDescriptor(string token)
            {
                if (string.IsNullOrEmpty(token))
                {
                    throw new ArgumentNullException(token);
                }
                
                // "Type" names the type only. "Path:Type" adds a path, ":Type" leaves it empty,
                // and segments after the second ':' are ignored.
                string[] tokens = token.Split(':');
                if (tokens.Length == 1)
                {
                    descriptorType = (StaticString)tokens[0];
                }
                else
                {
                    if (!string.IsNullOrEmpty(tokens[0]))
                    {
                        simulationPath = new SimulationPath(tokens[0]);
                    }

                    descriptorType = (StaticString)tokens[1];
                }
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // Without a type the function yields an empty string.
                if (!StaticString.IsNullOrEmpty(descriptorType))
                {
                    SimulationObject simulationObject = context;
                    if (simulationPath != null)
                    {
                        // The first object the path validates is used; if there is none, the
                        // result is an empty string.
                        simulationObject = simulationPath.GetFirstValidatedObject(simulationObject, PathNavigatorSemantic.CheckValidity);
                    }
                    SimulationDescriptor simulationDescriptor = (simulationObject != null) ? simulationObject.GetDescriptorFromType(descriptorType) : null;
                    if (simulationDescriptor != null)
                    {
                        string result = (string)simulationDescriptor.Name;
                        // For a descriptor named "ClassWarrior" of type "Class", this strips the
                        // prefix and returns "Warrior"; a name without the prefix is returned
                        // whole.
                        if (result.StartsWith((string)descriptorType))
                        {
                            result = result.Substring(descriptorType.ToString().Length);
                        }
                        return result;
                    }
                }

                // Empty when the type, the object or the descriptor is missing, which
                // FunctionHasDescriptor reads as false.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets whether the object has a descriptor of the specified type.
        /// </summary>
        public class FunctionHasDescriptor : Function
        {
            /// <summary>
            /// Reuses the descriptor lookup with the same "Path:Type" argument format.
            /// </summary>
            private FunctionDescriptor functionDescriptor;

            public FunctionHasDescriptor(string token)
            {
                this.functionDescriptor = new FunctionDescriptor(token);
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // A descriptor whose name equals its type exactly strips to an empty string and so
                // also counts as absent.
                var result = this.functionDescriptor.Evaluate(context) as string;
                // True when the descriptor lookup produced a non-empty name.
                return !string.IsNullOrEmpty(result);
            }
        }

        /// <summary>
        /// Reads a numeric property, either from a named context value or from a simulation object
        /// reached by an optional path.
        /// </summary>
        public class FunctionProperty : Function
        {
            /// <summary>
            /// Optional path that selects the object to read from; null means the context object
            /// itself.
            /// </summary>
            private SimulationPath simulationPath;

            private StaticString propertyName;

            /// <summary>
            /// Same "Path:Name" format as FunctionDescriptor, but a null token is not checked here
            /// and would throw on Split.
            /// </summary>
            public FunctionProperty(string token)
            {
                string[] tokens = token.Split(':');
                if (tokens.Length == 1)
                {
                    propertyName = (StaticString)tokens[0];
                }
                else
                {
                    if (!string.IsNullOrEmpty(tokens[0]))
                    {
                        this.simulationPath = new SimulationPath(tokens[0]);
                    }

                    propertyName = (StaticString)tokens[1];
                }
            }

            /// <summary>
            /// A value stored in the context under the property name takes precedence over the
            /// simulation object, even when a path was given.
            /// </summary>
            public override object Evaluate(InterpreterContext context)
            {
                if (context.Contains((string)this.propertyName))
                {
                    return context.Get((string)this.propertyName);
                }
                // Falls back to reading the property from the context's current simulation object.
                return Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // The path, when present, chooses the first validated object; no such object gives
                // null.
                SimulationObject simulationObject = context;
                if (this.simulationPath != null)
                {
                    simulationObject = this.simulationPath.GetFirstValidatedObject(simulationObject, PathNavigatorSemantic.CheckValidity);
                }

                if (simulationObject != null)
                {
                    // Waits on the static SimulationObject.Mutex, which is held for the index
                    // lookup, the refresh and the read so that the Unsafe_ calls run under it;
                    // every branch after this point releases it.
                    while (!SimulationObject.Mutex.WaitOne())
                    {
                        ;
                    }

                    // A negative index means the object has no property with this name.
                    var index = simulationObject.Unsafe_GetPropertyIndex(this.propertyName);
                    if (index >= 0)
                    {
                        // A property marked dirty is refreshed before it is read, so the value
                        // returned is the refreshed one.
                        if (simulationObject.Unsafe_IsPropertyDirty(index))
                        {
                            simulationObject.Unsafe_PropertyRefresh(index);
                        }
                        // The value is copied out before the mutex is released.
                        var propertyValue = simulationObject.Properties.Data[index].Value;
                        SimulationObject.Mutex.ReleaseMutex();
                        return propertyValue;
                    }
                    else
                    {
                        // The mutex is released before logging so the warning does not run while
                        // it is held.
                        SimulationObject.Mutex.ReleaseMutex();
                        // The warning names the context object, not the object reached through the
                        // path, and is skipped when that name is empty.
                        if (!StaticString.IsNullOrEmpty(context.Name))
                        {
                            Diagnostics.LogWarning("Interpreter can't get the property '{0}' on simulation object '{1}'.", this.propertyName, context.Name);
                        }
                    }
                }

                // null here becomes 0 when used as a binary operand in Execute.
                return null;
            }
        }

        /// <summary>
        /// Counts the objects along a path whose property passes a comparison; argument format
        /// "Path:Property;operator;value".
        /// </summary>
        public class FunctionPropertyFilteredCount : Function
        {
            /// <summary>
            /// Navigator that calls FoundFunction for each object it visits along the path.
            /// </summary>
            private SimulationPathNavigator pathNavigator;

            private PathWithProperty pathWithProperty;

            /// <summary>
            /// Delegate taken from the static operator table, so any operator name such as "gt" or
            /// "eq" is accepted.
            /// </summary>
            private Operator comparisonOperator;

            /// <summary>
            /// Either a float constant or a PathWithProperty that is read anew relative to each
            /// visited object.
            /// </summary>
            private object value;

            /// <summary>
            /// Running total kept on the instance, so one instance gives a meaningful result only
            /// while a single Evaluate runs on it.
            /// </summary>
            private int count;

            /// <summary>
            /// For example "Units:Health;gt;5" counts visited objects whose Health is above 5, and
            /// "Units:Health;ge;Empire:Threshold" compares against a value read through a second
            /// path from each object.
            /// </summary>
            public FunctionPropertyFilteredCount(string token)
            {
                string[] tokens = token.Split(';');
                // Exactly three ';'-separated parts are expected; with fewer, the indexing below
                // throws and Tokenize logs it.
                Diagnostics.Assert(tokens.Length == 3);

                this.pathWithProperty = new PathWithProperty(tokens[0]);
                // The navigator is given this instance's FoundFunction, which updates count during
                // Traverse.
                this.pathNavigator = new SimulationPathNavigator(this.FoundFunction, PathNavigatorSemantic.CheckValidity);

                // Unknown operator names fail at construction, so Tokenize returns null rather
                // than building a function that cannot compare.
                if (!Interpreter.operators.ContainsKey((StaticString)tokens[1]))
                {
                    throw new InvalidOperationException("The operator does not exists. Operator = " + tokens[1]);
                }
                this.comparisonOperator = Interpreter.operators[(StaticString)tokens[1]];

                float valueFloat;
                // NumberStyles.Any with the invariant culture accepts forms such as "-1.5";
                // anything that does not parse is taken as a path with property.
                if (float.TryParse(tokens[2], NumberStyles.Any, CultureInfo.InvariantCulture, out valueFloat))
                {
                    this.value = valueFloat;
                }
                else
                {
                    PathWithProperty pathWithProp = new PathWithProperty(tokens[2]);
                    this.value = pathWithProp;
                }
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // Reset before every traversal so a reused instance does not add to the previous
                // count.
                this.count = 0;
                this.pathNavigator.Traverse(context, this.pathWithProperty.SimulationPath, 0);
                // The count is returned as a boxed int.
                return count;
            }

            /// <summary>
            /// Visited objects without the property are skipped and do not count.
            /// </summary>
            private PathNavigator<SimulationObject>.Result FoundFunction(SimulationObject simObject, int pathIndex)
            {
                int propertyIndex = simObject.GetPropertyIndex(this.pathWithProperty.PropertyName);
                if (propertyIndex >= 0)
                {
                    float propertyValue = simObject.GetPropertyValue(this.pathWithProperty.PropertyName);
                    float comparedValue = 0;
                    // A float constant is used as is; a path-based value is resolved from the
                    // visited object, not from the original context.
                    if (this.value is float)
                    {
                        comparedValue = (float)this.value;
                    }
                    else if(this.value is PathWithProperty)
                    {
                        var pathProp = this.value as PathWithProperty;
                        comparedValue = pathProp.GetValue(simObject);
                    }
                    // Both values are floats, so "eq" and "ne" take their float branch; a non-bool
                    // result, as from "+", never counts.
                    var result = this.comparisonOperator(propertyValue, comparedValue);
                    if (result is bool && (bool)result == true)
                    {
                        this.count++;
                    }
                }

                // Continue is returned in every case so the whole path is traversed.
                return PathNavigator<SimulationObject>.Result.Continue;
            }
        }

        /// <summary>
        /// Reads a property from an object stored in a context variable; argument format
        /// "variable;Path:Property".
        /// </summary>
        public class FunctionLinkProperty : Function
        {
            private FunctionLink link;

            public FunctionLinkProperty(string token)
            {
                // Fewer than two ';'-separated parts makes the indexing below throw, which
                // Tokenize catches.
                string[] parts = token.Split(';');
                // Rewritten into FunctionLink's "variable|Property|Path:Property" form; a '|'
                // inside either part would break that three-part split.
                this.link = new FunctionLink(string.Format("{0}|Property|{1}", parts[0], parts[1]));
            }

            public override object Evaluate(SimulationObject context)
            {
                return this.link.Evaluate(context);
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.link.Evaluate(context);
            }
        }

        /// <summary>
        /// Evaluates a registered function against the simulation object held in a context
        /// variable; argument format "variable|FunctionName|arguments".
        /// </summary>
        public class FunctionLink : Function
        {
            private Function function;

            private Variable variable;

            /// <summary>
            /// On a malformed argument a warning is logged and both fields stay null, which makes
            /// the InterpreterContext overload return 0.
            /// </summary>
            public FunctionLink(string token)
            {
                string[] parts = token.Split('|');
                // The warning text names LinkProperty, the function that builds its argument
                // through this constructor.
                if (parts.Length != 3)
                {
                    Diagnostics.LogWarning("The function 'LinkProperty' should have 3 parameter separate by '|'.");
                    return;
                }

                // The second part must be a registered function name such as "Property" or
                // "Count".
                if (!Interpreter.Functions.ContainsKey((StaticString)parts[1]))
                {
                    Diagnostics.LogWarning("The function 'LinkProperty' should have a valid function name as second parameter. parameter = {0}", parts[1]);
                    return;
                }

                // The first part is the context key that names the linked object.
                this.variable = new Variable(parts[0]);
                object f = Interpreter.Functions[(StaticString)parts[1]].Invoke(parts[2]);
                // Every registered parser returns a Function, so this cast succeeds for them.
                this.function = f as Function;
            }

            /// <summary>
            /// Evaluates the linked function directly against the given object; the variable is not
            /// consulted.
            /// </summary>
            public override object Evaluate(SimulationObject context)
            {
                return this.function.Evaluate(context);
            }

            /// <summary>
            /// The linked function is evaluated through its SimulationObject overload, so a linked
            /// Property ignores context values that would otherwise override the property.
            /// </summary>
            public override object Evaluate(InterpreterContext context)
            {
                // A malformed link or a variable absent from the context yields 0.
                if (this.function == null || this.variable == null || !context.Contains(this.variable.Key))
                {
                    return 0;
                }

                object value = context.Get(this.variable.Key);
                // Both a raw SimulationObject and a SimulationObjectWrapper are accepted; any
                // other value yields null.
                if (value is SimulationObject)
                {
                    return this.function.Evaluate(value as SimulationObject);
                }
                else if (value is SimulationObjectWrapper)
                {
                    return this.function.Evaluate((value as SimulationObjectWrapper).SimulationObject);
                }

                return null;
            }
        }

        /// <summary>
        /// Sums a property over every object visited along a path; argument format "Path:Property".
        /// </summary>
        public class FunctionSumProperty : Function
        {
            PathWithProperty pathWithProperty;
            SimulationPathNavigator pathNavigator;
            /// <summary>
            /// Running sum kept on the instance between Evaluate and FoundFunction.
            /// </summary>
            float overallSum;

            /// <summary>
            /// The same "Path:Property" split as PathWithProperty; without a ':' the path is null.
            /// </summary>
            public FunctionSumProperty(string token)
            {
                this.pathWithProperty = new PathWithProperty(token);
                this.pathNavigator = new SimulationPathNavigator(this.FoundFunction, PathNavigatorSemantic.CheckValidity);
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // Reset per evaluation so a reused instance starts from 0; with no objects visited
                // the result is 0f.
                this.overallSum = 0;
                this.pathNavigator.Traverse(context, this.pathWithProperty.SimulationPath, 0);
                return this.overallSum;
            }

            /// <summary>
            /// Adds the visited object's property value and continues the traversal.
            /// </summary>
            private PathNavigator<SimulationObject>.Result FoundFunction(SimulationObject simObject, int pathIndex)
            {
                this.overallSum += simObject.GetPropertyValue(this.pathWithProperty.PropertyName);
                return PathNavigator<SimulationObject>.Result.Continue;
            }
        }


        /// <summary>
        /// Maximum of a property over the objects visited along a path.
        /// </summary>
        public class FunctionMaxProperty : Function
        {
            PathWithProperty pathWithProperty;
            SimulationPathNavigator pathNavigator;
            /// <summary>
            /// Starts at negative infinity, which is also the result when no object is visited.
            /// </summary>
            float overallMax = float.NegativeInfinity;

            public FunctionMaxProperty(string token)
            {
                this.pathWithProperty = new PathWithProperty(token);
                this.pathNavigator = new SimulationPathNavigator(this.FoundFunction, PathNavigatorSemantic.CheckValidity);
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // Reset before each traversal so an earlier maximum does not carry over.
                this.overallMax = float.NegativeInfinity;
                this.pathNavigator.Traverse(context, this.pathWithProperty.SimulationPath, 0);
                return this.overallMax;
            }

            private PathNavigator<SimulationObject>.Result FoundFunction(SimulationObject simObject, int pathIndex)
            {
                // Mathf.Max keeps the larger of the running maximum and this object's value.
                this.overallMax = Mathf.Max(this.overallMax, simObject.GetPropertyValue(this.pathWithProperty.PropertyName));
                return PathNavigator<SimulationObject>.Result.Continue;
            }
        }


        /// <summary>
        /// Minimum of a property over the objects visited along a path.
        /// </summary>
        public class FunctionMinProperty : Function
        {
            PathWithProperty pathWithProperty;
            SimulationPathNavigator pathNavigator;
            /// <summary>
            /// Starts at positive infinity, which is also the result when no object is visited.
            /// </summary>
            float overallMin = float.PositiveInfinity;

            public FunctionMinProperty(string token)
            {
                this.pathWithProperty = new PathWithProperty(token);
                this.pathNavigator = new SimulationPathNavigator(this.FoundFunction, PathNavigatorSemantic.CheckValidity);
            }

            public override object Evaluate(InterpreterContext context)
            {
                return this.Evaluate(context.SimulationObject);
            }

            public override object Evaluate(SimulationObject context)
            {
                // Reset before each traversal so an earlier minimum does not carry over.
                this.overallMin = float.PositiveInfinity;
                this.pathNavigator.Traverse(context, this.pathWithProperty.SimulationPath, 0);
                return this.overallMin;
            }

            private PathNavigator<SimulationObject>.Result FoundFunction(SimulationObject simObject, int pathIndex)
            {
                this.overallMin = Mathf.Min(this.overallMin, simObject.GetPropertyValue(this.pathWithProperty.PropertyName));
                return PathNavigator<SimulationObject>.Result.Continue;
            }
        }

        /// <summary>
        /// Parses the shared "Path:Property" argument form used by the aggregate and filtered-count
        /// functions.
        /// </summary>
        private class PathWithProperty
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="PathWithProperty"/> class.
            /// </summary>
            /// <param name="token">The token.</param>
            public PathWithProperty(string token)
            {
                // "Gold" gives a property with no path, "Units:Gold" gives both, and ":Gold"
                // leaves the path null; segments after the second ':' are ignored.
                string[] tokens = token.Split(':');
                if (tokens.Length == 1)
                {
                    this.PropertyName = (StaticString)tokens[0];
                }
                else
                {
                    // An empty path segment leaves SimulationPath null, meaning the starting
                    // object itself.
                    if (!string.IsNullOrEmpty(tokens[0]))
                    {
                        this.SimulationPath = new SimulationPath(tokens[0]);
                    }

                    this.PropertyName = (StaticString)tokens[1];
                }
            }

            /// <summary>
            /// Gets the property name.
            /// </summary>
            public StaticString PropertyName { get; private set; }

            /// <summary>
            /// Gets the simulation path.
            /// </summary>
            public SimulationPath SimulationPath { get; private set; }

            /// <summary>
            /// Gets the value using the context as a root simulation object.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <returns>The value</returns>
            public float GetValue(SimulationObject context)
            {
                // With a path, the value is read from the first object the path validates from the
                // given object.
                if (this.SimulationPath != null)
                {
                    context = this.SimulationPath.GetFirstValidatedObject(context, PathNavigatorSemantic.CheckValidity);
                }

                // The property value is read as a float.
                return context.GetPropertyValue(this.PropertyName);
            }
        }
    }
}
