/*
 * Tests the formula engine by parsing each formula with a parser tied to a context's Teacher and
 * evaluating it against that same context. The cases cover precedence, built-in and array
 * functions, variables that hold further formulas, the errors for bad input, the validator's
 * reports, and the older parser, which must give the same results.
 */
using System;
using Numerix;
using Numerix.Contexts;
using Xunit;

namespace Tests
{
    public class NumerixTests
    {
        /// <summary>
        /// A fresh Context is made when none is passed. The default parser takes that context's
        /// Teacher, so functions resolve against the context being evaluated. The result comes back
        /// as object, so the tests compare it with double literals such as 14.0; an int literal
        /// would not be equal to the boxed double.
        /// </summary>
        private static object Eval(string formula, Context ctx = null, INumerixParser parser = null)
        {
            ctx = ctx ?? new Context();
            return new Formula(formula, parser ?? new NumerixParser(ctx.Teacher)).Eval(ctx);
        }

        [Fact]
        public void ParserHonoursPrecedenceAndBrackets()
        {
            // Multiplication binds tighter than addition: 3*4 = 12, then 2 + 12 = 14. The
            // bracketed form gives 5*4 = 20, and 10-6/2 gives 10 - 3 = 7.
            Assert.Equal(14.0, Eval("2+3*4"));
            Assert.Equal(20.0, Eval("(2+3)*4"));
            Assert.Equal(7.0, Eval("10-6/2"));
            // The ^ operator is a power here, since 2^9 = 512. Unary minus applies to the whole
            // bracketed group, giving -(5) = -5.
            Assert.Equal(512.0, Eval("2^9"));
            Assert.Equal(-5.0, Eval("-(2+3)"));
        }

        [Fact]
        public void TeacherFunctionsEvaluate()
        {
            // These results go through floating-point functions, so they are cast to double and
            // compared to 9 decimal places rather than exactly.
            Assert.Equal(3.0, (double)Eval("sqrt(9)"), 9);
            Assert.Equal(3.0, (double)Eval("log2(8)"), 9);
            Assert.Equal(1.0, (double)Eval("ln(2.718281828459045)"), 9);
            Assert.Equal(5.0, Eval("max(2,5)"));
            Assert.Equal(2.0, Eval("min(2,5)"));
            // Arguments holding calls, commas and operators stay whole.
            Assert.Equal(10.0, Eval("max(max(1,5)*2,min(max(3,4),0))"));
            // Trace: max(5,1) = 5, 2*5 = 10, and min(10,2) = 2.
            Assert.Equal(2.0, Eval("min(2*max(5,1),2)"));
        }

        [Fact]
        public void ArrayIndexingAndArrayFunctions()
        {
            var ctx = new Context();
            // Indexing is zero-based, so s[2] is 15, and the index may be an expression. average
            // gives (4+8+15+16)/4 = 43/4 = 10.75.
            ctx.SetVar("s", new double[] { 4, 8, 15, 16 });
            Assert.Equal(15.0, Eval("s[2]", ctx));
            Assert.Equal(15.0, Eval("s[1+1]", ctx));
            Assert.Equal(16.0, Eval("max(s)", ctx));
            Assert.Equal(10.75, Eval("average(s)", ctx));
        }

        [Fact]
        public void VariablesAreCaseInsensitiveAndMayHoldFormulas()
        {
            var ctx = new Context();
            // The variable is stored as R1 but read as r1. f holds formula text that is evaluated
            // when it is referenced: (2*10) + 1 = 21.
            ctx.SetVar("R1", 2.0);
            ctx.SetVar("f", "(r1*10)");
            Assert.Equal(21.0, Eval("f+1", ctx));

            // Names that lead back to each other are an error.
            ctx.SetVar("a", "b");
            ctx.SetVar("b", "a");
            // The cycle a → b → a must end in a VariableException within 5 s. Task.Wait wraps that
            // exception in an AggregateException, hence the InnerException check. A hang would
            // instead make Wait return false, so nothing would be thrown and Assert.Throws would
            // fail.
            Assert.IsType<VariableException>(Assert.Throws<AggregateException>(
                () => System.Threading.Tasks.Task.Run(() => Eval("a+1", ctx)).Wait(5000)).InnerException);
        }

        [Fact]
        public void UnknownVariableThrowsVariableException()
        {
            // A fresh context defines no x.
            Assert.Throws<VariableException>(() => Eval("x+1"));
        }

        [Fact]
        public void UnbalancedBracketsAreRejected()
        {
            // An unmatched opening bracket and an unmatched closing bracket are both reported as
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Eval("(2+3"));
            Assert.Throws<ArgumentException>(() => Eval("2+3)"));
        }

        [Fact]
        public void UnknownFunctionIsRejected()
        {
            // ThrowsAny accepts any exception type, so only the failure itself is checked here,
            // not its kind.
            Assert.ThrowsAny<Exception>(() => Eval("foo(2)"));
        }

        [Fact]
        public void ValidatorAcceptsGoodAndReportsBadFormulas()
        {
            // The second argument lists the names a formula may use: a+c fails because c is not
            // among "ab". A rejected character is reported with a message starting "Char: ".
            var validator = new NumerixFormulaValidator(new Teacher());
            Assert.True(validator.Validate("sqrt(a)+b*2", "ab", -1000, 1000).Valid);
            var bad = validator.Validate("(a+b", "ab", -1000, 1000);
            Assert.False(bad.Valid);
            Assert.NotEmpty(bad.Messages);
            Assert.False(validator.Validate("a+c", "ab", -1000, 1000).Valid);
            Assert.True(validator.Validate("2*(a+b)", "ab", -1000, 1000).Valid);
            Assert.Contains(validator.Validate("a&b", "ab", -1000, 1000).Messages, m => m.StartsWith("Char: &"));
            Assert.False(validator.Validate("a5000", "A", -1000, 1000).Valid);
        }

        [Fact]
        public void OldParserEvaluatesFormulas()
        {
            var ctx = new Context();
            ctx.SetVar("a", 3.0);
            // The old parser must match the new one: 3*3+2 = 11; -a = -3; min(1,2) = 1 and
            // max(1,3) = 3; s[1+1] = s[2] = 15.
            Assert.Equal(11.0, Eval("a*3+2", ctx, new NumerixParserOld(ctx.Teacher)));
            Assert.Equal(-3.0, Eval("-a", ctx, new NumerixParserOld(ctx.Teacher)));
            Assert.Equal(3.0, Eval("max(min(1,2),a)", ctx, new NumerixParserOld(ctx.Teacher)));
            ctx.SetVar("s", new double[] { 4, 8, 15 });
            Assert.Equal(15.0, Eval("s[1+1]", ctx, new NumerixParserOld(ctx.Teacher)));
        }
    }
}
