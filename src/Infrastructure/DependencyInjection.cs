/*
 * Registers the library in a service collection. This covers the EF Core context under its two
 * interfaces, the MediatR handlers in this assembly wrapped by validation and business-rule
 * behaviours, the FluentValidation validators, three business-rule regulators, and the helper
 * services. The settings and current user are passed in as built objects and registered as
 * singletons, so every scope sees the same instances. Each call adds the registrations again,
 * including the pipeline behaviours.
 */
using FenvoRix.OnSite.Application.Common.Infrastructure;
using FenvoRix.OnSite.Application.Common.Models;
using FenvoRix.OnSite.Application.Infrastructure;
using FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.AcceptClientPortalDefectRequest;
using FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.DenyClientPortalDefectRequest;
using FenvoRix.OnSite.Application.Messages.Commands.AcknowledgeClientPortalMessage;
using FenvoRix.OnSite.Domain.Interfaces;
using FenvoRix.OnSite.Persistence;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvoRix.OnSite.Infrastructure
{
    public static class DependencyInjection
    {
        // The library's start: every handler, behaviour, validator, regulator and service, on the database the caller configures.
        public static IServiceCollection AddOnSiteCompanion(this IServiceCollection services, Action<DbContextOptionsBuilder> configureDatabase,
            OnSiteCompanionSettings settings, ICurrentUser currentUser)
        {
            // Handlers and validators are found by scanning the assembly that holds this class.
            var _Assembly = typeof(DependencyInjection).Assembly;

            services.AddDbContext<OnSiteCompanionDbContext>(configureDatabase);
            // Both interfaces resolve to the one scoped context, so within a scope they share one
            // change tracker and connection.
            services.AddScoped<IOnSiteCompanionDBContext>(x => x.GetRequiredService<OnSiteCompanionDbContext>());
            services.AddScoped<IOnSiteCompanionOnlineDBContext>(x => x.GetRequiredService<OnSiteCompanionDbContext>());

            // Registers every request handler in the scanned assembly.
            services.AddMediatR(_Assembly);
            // Behaviours run in registration order, so validation runs before the business rules;
            // swapping these two lines swaps that order.
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(ValidationRuleBehavior<,>));
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(BusinessRuleBehavior<,>));
            // includeInternalTypes also picks up validators declared internal.
            services.AddValidatorsFromAssembly(_Assembly, includeInternalTypes: true);
            // Regulators are registered one by one, by command and Unit result, so a new command's
            // regulator needs its own line here.
            services.AddTransient<IBusinessRuleRegulator<AcceptClientPortalDefectRequestCommand, Unit>, AcceptClientPortalDefectRequestBusinessRuleRegulator>();
            services.AddTransient<IBusinessRuleRegulator<DenyClientPortalDefectRequestCommand, Unit>, DenyClientPortalDefectRequestBusinessRuleRegulator>();
            services.AddTransient<IBusinessRuleRegulator<AcknowledgeClientPortalMessageCommand, Unit>, AcknowledgeClientPortalMessageBusinessRuleRegulator>();

            services.AddScoped<IWidgetColumnRowHandler, WidgetColumnRowHandler>();
            services.AddScoped<IMessageContainerDescriber, MessageContainerDescriber>();
            services.AddScoped<IDocumentFileDataRepository, DocumentFileDataRepository>();

            // The caller's instances live as long as the container; the path generator and both
            // constant factories read settings from here.
            services.AddSingleton(settings);
            services.AddSingleton(currentUser);
            // None of these singletons depends on a scoped service; at most they use the settings
            // above.
            services.AddSingleton<IDateTime, MachineDateTime>();
            services.AddSingleton<IFileInfoRepository, FileInfoRepository>();
            services.AddSingleton<IDocumentFullFilePathGenerator, DocumentFullFilePathGenerator>();
            services.AddSingleton<IServiceConstantFactory, ServiceConstantFactory>();
            services.AddSingleton<IUserIDConstantFactory, UserIDConstantFactory>();
            return services;
        }
    }
}
