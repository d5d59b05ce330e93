/*
 * A set-member binder for calling TrySetMember by hand. When the object cannot set the member, it
 * gives the suggested fallback or an expression that throws.
 */
using System;
using System.Dynamic;
using System.Linq.Expressions;

namespace Apps.Data
{
    /// <summary>
    /// 按名字设置动态对象成员的绑定器（直接调用 TrySetMember 时使用）
    /// </summary>
    public class VmSetMemberBinder : SetMemberBinder
    {
        public VmSetMemberBinder(string name, bool ignoreCase) : base(name, ignoreCase)
        {
        }

        public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
        {
            // With no suggestion, the result throws MissingMemberException carrying the member
            // name. It is bound only to the target's runtime type.
            return errorSuggestion ?? new DynamicMetaObject(
                Expression.Throw(Expression.New(typeof(MissingMemberException).GetConstructor(new[] { typeof(string) }), Expression.Constant(Name)), ReturnType),
                target.Restrictions.Merge(BindingRestrictions.GetTypeRestriction(target.Expression, target.LimitType)));
        }
    }
}
