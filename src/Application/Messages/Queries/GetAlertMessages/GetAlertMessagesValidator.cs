/*
 * Fails a GetAlertMessagesQuery when UserIdsToLoadFor is null or has no items, asking the caller
 * to select a user.
 */
using FluentValidation;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetAlertMessages
{
    public class GetAlertMessagesValidator : AbstractValidator<GetAlertMessagesQuery>
    {
        public GetAlertMessagesValidator()
        {
            RuleFor(x => x.UserIdsToLoadFor).NotEmpty().WithMessage("Please Select a User");
        }
    }
}
