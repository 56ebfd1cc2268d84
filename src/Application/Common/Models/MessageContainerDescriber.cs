/*
 * Describes the record a message belongs to by checking, in a fixed order, jobs, job activities,
 * defect activities, job variation activities, clients and client workflow activities for one that
 * references the message ID. The first match wins and becomes a short list of label/value pairs.
 * Activity matches also look up the message's service provider name in a separate query. If
 * nothing references the message, an exception is raised instead of returning an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenvoRix.OnSite.Domain;
using FenvoRix.OnSite.Domain.Clients;
using FenvoRix.OnSite.Domain.Jobs;
using Microsoft.EntityFrameworkCore;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;
using FenvoRix.OnSite.Application.Common.Interfaces;

namespace FenvoRix.OnSite.Application.Common.Models
{
	public class MessageContainerDescriber : IMessageContainerDescriber
	{
		readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

		public MessageContainerDescriber(IOnSiteCompanionDBContext onSiteCompanionDBContext)
		{
			m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
		}

		public async Task<IEnumerable<(string ItemName, string ItemValue)>> GetMessageContainerDescriptionAsync(Guid forMessageID)
		{
			// The projection reads only the columns it needs, and AsNoTracking keeps the result
			// out of the context. FirstOrDefaultAsync gives null when no job matches, which sends
			// control on to the next container type. If several jobs reference the message, only
			// the first one returned is used.
			var job = await m_OnSiteCompanionDBContext.Jobs.Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == forMessageID)).Select(x => new
			{
				x.ContractNo,
				ClientName = x.Client.ClientName,
				SiteAddress = x.SiteAddress
			}).AsNoTracking().FirstOrDefaultAsync();

			// Because the checks run in order, a message referenced by both a job and one of its
			// activities is described as the job.
			if (job != null)
				return new(string ItemName, string ItemValue)[]
				{
					("ContractNo", job.ContractNo),
					("ClientName", job.ClientName),
					("SiteAddress", job.SiteAddress.GetSingleLineAddress())
				};


			var jobActivity = await m_OnSiteCompanionDBContext.JobActivities.Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == forMessageID)).Select(x => new
			{
				x.Job.ContractNo,
				ClientName = x.Job.Client.ClientName,
				x.Job.SiteAddress,
				x.Service.Description
			}).AsNoTracking().FirstOrDefaultAsync();

			// The ServiceProvider entry runs a further query, awaited while the array is being
			// built.
			if (jobActivity != null)
				return new(string ItemName, string ItemValue)[]
				{
					("ContractNo", jobActivity.ContractNo),
					("ClientName", jobActivity.ClientName),
					("SiteAddress", jobActivity.SiteAddress.GetSingleLineAddress()),
					("ActivityDescription", jobActivity.Description),
					("ServiceProvider", await GetServiceProviderPreferredName(forMessageID))
				};


			var defectActivity = await m_OnSiteCompanionDBContext.DefectActivities.Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == forMessageID)).Select(x => new
			{
				x.Job.ContractNo,
				ClientName = x.Job.Client.ClientName,
				x.Job.SiteAddress,
				x.DefectDescription
			}).AsNoTracking().FirstOrDefaultAsync();

			if (defectActivity != null)
				return new(string ItemName, string ItemValue)[]
				{
					("ContractNo", defectActivity.ContractNo),
					("ClientName", defectActivity.ClientName),
					("SiteAddress", defectActivity.SiteAddress.GetSingleLineAddress()),
					("ActivityDescription", defectActivity.DefectDescription),
					("ServiceProvider", await GetServiceProviderPreferredName(forMessageID))
				};

			// Unlike the other activity queries, this one projects the whole JobVariation so that
			// GetDescription can build the VariationReference value below.
			var jobVariationActivity = await m_OnSiteCompanionDBContext.JobVariationActivities.Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == forMessageID)).Select(x => new
			{
				x.Job.ContractNo,
				ClientName = x.Job.Client.ClientName,
				x.Job.SiteAddress,
				x.JobVariation,
				x.Service.Description
			}).AsNoTracking().FirstOrDefaultAsync();

			if (jobVariationActivity != null)
				return new(string ItemName, string ItemValue)[]
				{
					("ContractNo", jobVariationActivity.ContractNo),
					("ClientName", jobVariationActivity.ClientName),
					("SiteAddress", jobVariationActivity.SiteAddress.GetSingleLineAddress()),
					("VariationReference", jobVariationActivity.JobVariation.GetDescription()),
					("ActivityDescription", jobVariationActivity.Description),
					("ServiceProvider", await GetServiceProviderPreferredName(forMessageID))
				};

			// A client-level message has no job, so its only pair is the client name.
			var client = await m_OnSiteCompanionDBContext.Clients.Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == forMessageID)).Select(x => new
			{
				ClientName = x.ClientName
			}).AsNoTracking().FirstOrDefaultAsync();

			if (client != null)
				return new(string ItemName, string ItemValue)[]
				{
					("ClientName", client.ClientName)
				};

			// Workflow activities reach the client through ClientWorkflow rather than a Job, so no
			// contract number or site address is available for them.
			var clientWorkflowActivity = await m_OnSiteCompanionDBContext.ClientWorkflowActivities.Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == forMessageID)).Select(x => new
			{
				ClientName = x.ClientWorkflow.Client.ClientName,
				WorkflowName = x.ClientWorkflow.Name,
				x.Service.Description
			}).AsNoTracking().FirstOrDefaultAsync();

			if (clientWorkflowActivity != null)
				return new(string ItemName, string ItemValue)[]
				{
					("ClientName", clientWorkflowActivity.ClientName),
					("WorkflowName", clientWorkflowActivity.WorkflowName),
					("ActivityDescription", clientWorkflowActivity.Description)
				};

			// Reached only when none of the six queries found a container.
			throw new InvalidOperationException($"No message container found for message {forMessageID}.");
		}

		Task<string> GetServiceProviderPreferredName(Guid forMessageID)
		{
			// Yields null both when no message has this ID and when the message has no service
			// provider, so the ServiceProvider value can be null.
			return m_OnSiteCompanionDBContext.Messages.Where(x => x.MessageID == forMessageID).Select(x => x.ServiceProvider).Select(x => x == null ? null : x.GetOrganisationPreferredName()).FirstOrDefaultAsync();
		}
	}
}
