/*
 * Maps each comparison operator to a float test so callers can pick the test from data. The table
 * is built once in the static constructor.
 */
using System;
using System.Collections.Generic;

public static class Comparison
{
    private static Dictionary<EComparisonOperator, Func<float, float, bool>> comparisonFunctions;

    static Comparison()
    {
        comparisonFunctions = new Dictionary<EComparisonOperator, Func<float, float, bool>>();
        // Equal uses exact float equality, so values that differ by any rounding error compare as
        // not equal.
        comparisonFunctions.Add(EComparisonOperator.Equal, (a,b) => { return a == b; });
        comparisonFunctions.Add(EComparisonOperator.Greater, (a, b) => { return a > b; });
        comparisonFunctions.Add(EComparisonOperator.Less, (a, b) => { return a < b; });
        comparisonFunctions.Add(EComparisonOperator.GreaterOrEqual, (a, b) => { return a >= b; });
        comparisonFunctions.Add(EComparisonOperator.LessOrEqual, (a, b) => { return a <= b; });
    }

    public static bool Compare(float a, float b, EComparisonOperator comparisonOperator)
    {
        // An operator value with no entry in the table throws KeyNotFoundException.
        return comparisonFunctions[comparisonOperator](a, b);
    }
}
