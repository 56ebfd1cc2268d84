/*
 * Answers a MediatR request for all users by loading every user from the database context and
 * mapping each one to an ID and a display name. The nested handler gets the context through its
 * constructor.
 */
using FenvoRix.OnSite.Application.Common.Interfaces;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Users.Queries.GetUsers
{
    public class GetUserDto
    {
        public Guid UserID { get; set; }
        /// <summary>
        /// Filled from the entity's GetUserInternalFullName rather than a stored column.
        /// </summary>
        public string UserName { get; set; }
    }

    public class GetUsersQuery : IRequest<IEnumerable<GetUserDto>>
    {
        public class GetUsersHandler : IRequestHandler<GetUsersQuery, IEnumerable<GetUserDto>>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public GetUsersHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
            {
                m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
            }


            public async Task<IEnumerable<GetUserDto>> Handle(GetUsersQuery request, CancellationToken cancellationToken)
            {
                // The list is loaded first, so the mapping and the name method run in memory.
                // Select is deferred, so each enumeration of the result builds new DTOs.
                return (await m_OnSiteCompanionDBContext.Users.ToListAsync())
                    .Select(x => new GetUserDto()
                    {
                        UserID = x.UserID,
                        UserName = x.GetUserInternalFullName(),
                    });
            }
        }
    }
}
