/*
 * Signals a refused operation with one fixed message and no extra detail.
 */
using System;

namespace FenvoRix.OnSite.Application.Common.Exceptions
{
    public class BusinessRuleViolationException : Exception
    {
        public BusinessRuleViolationException() : base($"Cannot perform the operation due to Business Rule Restrictions.") { }
    }
}
