/*
 * Runs as a MediatR pipeline step that checks every business rule regulator registered for the
 * request type against the current user before the handler runs. If any regulator refuses, a
 * BusinessRuleViolationException is thrown and the handler is never reached.
 */
using MediatR;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Application.Common.Exceptions;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace FenvoRix.OnSite.Application.Infrastructure
{
    public class BusinessRuleBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : IRequest<TResponse>
    {
        private readonly IEnumerable<IBusinessRuleRegulator<TRequest, TResponse>> m_BusinessRules;
        private readonly ICurrentUser m_CurrentUser;

        public BusinessRuleBehavior(IEnumerable<IBusinessRuleRegulator<TRequest, TResponse>> businessRules, ICurrentUser currentUser)
        {
            m_BusinessRules = businessRules;
            m_CurrentUser = currentUser;
        }

        public Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            // With no regulators registered, the current user is never read.
            if (!m_BusinessRules.Any())
                return next();

            var _CurrentUserId = m_CurrentUser.CurrentUserId;
            // Any stops at the first regulator that refuses, so later regulators are not asked.
            if (m_BusinessRules.Any(x => !x.CanUserRaiseInteractor(_CurrentUserId, request)))
                throw new BusinessRuleViolationException();

            return next();
        }
    }
}
