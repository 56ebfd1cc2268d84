/*
 * Fails validation of a deny command whose ResponseNote is null, empty or only whitespace.
 */
namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.DenyClientPortalDefectRequest
{
    using FenvoRix.OnSite.Application.Common.Interfaces;
    using FluentValidation;

    public class DenyClientPortalDefectRequestValidator : AbstractValidator<DenyClientPortalDefectRequestCommand>
    {
        public DenyClientPortalDefectRequestValidator()
        {
            RuleFor(x => x.ResponseNote)
                .NotEmpty();
        }
    }
}
