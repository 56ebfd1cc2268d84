/*
 * Names the kinds of entity that can act as a message's parent container.
 */
namespace FenvoRix.OnSite.Application.Messages.Queries.GetParentContainerIdentifier
{
    public enum ParentContainerType
    {
        Job,
        JobActivity,
        DefectActivity,
        JobVariationActivity,
        Client,
        ClientWorkflowActivity
    }
}
