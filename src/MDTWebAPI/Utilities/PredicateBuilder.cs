/*
 * Joins lambda predicates into one expression tree: start from False, then chain Or. Each right
 * operand's parameter is rewritten to the left one's, so the result has a single parameter.
 */
using System.Linq.Expressions;

namespace MDTWebAPI.Utilities
{
    /// <summary>
    /// Builds predicates that are combined at run time and still translate to SQL.
    /// </summary>
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> False<T>()
        {
            return p => false;
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            // Without this rewrite the combined body would refer to a parameter that the new
            // lambda does not declare.
            Expression rightBody = new ParameterReplacer(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(left.Body, rightBody), left.Parameters);
        }

        private class ParameterReplacer(ParameterExpression from, ParameterExpression to) : ExpressionVisitor
        {
            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == from ? to : node;
            }
        }
    }
}
