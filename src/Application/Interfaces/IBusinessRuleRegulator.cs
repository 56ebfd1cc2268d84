/*
 * Contract that decides whether a given user may raise a particular MediatR request.
 */
using MediatR;
using System;

namespace FenvoRix.OnSite.Application.Interfaces
{
    public interface IBusinessRuleRegulator<TRequest, TResponse> where TRequest : IRequest<TResponse>
    {
        bool CanUserRaiseInteractor(Guid userWithId, TRequest request);
    }
}
