/*
 * Runs every FluentValidation validator registered for the request as a MediatR pipeline step.
 * When any rule fails, it stops the request with a ValidationException before the handler runs.
 */
using FluentValidation;
using MediatR;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Infrastructure
{
    public class ValidationRuleBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : IRequest<TResponse>
    {
        private readonly IEnumerable<IValidator<TRequest>> m_Validators;

        public ValidationRuleBehavior(IEnumerable<IValidator<TRequest>> validators)
        {
            m_Validators = validators;
        }

        public Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            if (!m_Validators.Any())
                return next();

            // Collects the failures from all validators, not just the first, so the exception
            // reports every failed rule at once. Validation runs synchronously.
            var _ValidationFailures = m_Validators.Select(v => v.Validate(request)).SelectMany(x => x.Errors).Where(x => x != null).ToList();
            if (_ValidationFailures.Any())
                throw new ValidationException(_ValidationFailures);

            return next();
        }
    }
}
