using System;
using System.Linq.Expressions;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// Utility methods for compiling expressions using <see cref="System.Linq.Expressions.Expression"/>
    /// </summary>
    public static class ExpressionUtil
    {
        /// <summary>
        /// Creates a function from a one argument expression
        /// </summary>
        /// <typeparam name="TArg1"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="body"></param>
        /// <returns></returns>
        public static Func<TArg1, TResult> CreateExpression<TArg1, TResult>(Func<Expression, UnaryExpression> body) {
            ParameterExpression argExpr1 = Expression.Parameter(typeof(TArg1), "inp");
            try
            {
                return Expression.Lambda<Func<TArg1, TResult>>(
                    body(argExpr1),
                    argExpr1
                ).Compile();
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return delegate(TArg1 _) { throw new InvalidOperationException(msg); };
            }    
        }
        
        /// <summary>
        /// Creates a function from a two argument expression
        /// </summary>
        /// <typeparam name="TArg1"></typeparam>
        /// <typeparam name="TArg2"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="body"></param>
        /// <returns></returns>
        public static Func<TArg1,TArg2,TResult> CreateExpression<TArg1,TArg2,TResult>(Func<Expression,Expression,BinaryExpression> body) {
            return CreateExpression<TArg1, TArg2, TResult>(body, false);
        }

        /// <summary>
        /// Creates a function from a two argument expression
        /// </summary>
        /// <typeparam name="TArg1"></typeparam>
        /// <typeparam name="TArg2"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="body"></param>
        /// <param name="castArgsToResultOnFailure">If set to true, the function will retry after casting args to resulting type for situations where result type is object</param>
        /// <returns></returns>
        public static Func<TArg1, TArg2, TResult> CreateExpression<TArg1, TArg2, TResult>(Func<Expression, Expression, BinaryExpression> body, bool castArgsToResultOnFailure)
        {
            ParameterExpression argExpr1 = Expression.Parameter(typeof(TArg1), "lhs");
            ParameterExpression argExpr2 = Expression.Parameter(typeof(TArg2), "rhs");
            try
            {
                try
                {
                    return Expression.Lambda<Func<TArg1, TArg2, TResult>>(
                        body(argExpr1, argExpr2),
                        argExpr1, argExpr2
                    ).Compile();
                }
                catch(InvalidOperationException)
                {
                    // Some expressions require type math or will throw when type is mixed
                    // such as object compare with string 
                    if(castArgsToResultOnFailure)
                    {
                        if(typeof(TArg1) != typeof(TResult) || typeof(TArg2) != typeof(TResult))
                        {
                            Expression lhs = (typeof(TArg1) != typeof(TResult)) ? Expression.Convert(argExpr1, typeof(TResult)) : (Expression)argExpr1;
                            Expression rhs = (typeof(TArg2) != typeof(TResult)) ? Expression.Convert(argExpr2, typeof(TResult)) : (Expression)argExpr2;
                            return Expression.Lambda<Func<TArg1, TArg2, TResult>>(
                                body(lhs, rhs),
                                argExpr1, argExpr2
                            ).Compile();
                        }
                    }

                    // Also reached when no retry applies; the outer catch then turns this into a
                    // throwing delegate.
                    throw;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return delegate(TArg1 _1, TArg2 _2) { throw new InvalidOperationException(msg); };
            }            
        }
    }
}
