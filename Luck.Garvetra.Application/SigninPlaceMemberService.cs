/*
 * Service for sign-in place members, built on the shared work context; its constructor binds a
 * repository to the unit-of-work write and read contexts, and the class declares no other members.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
namespace Luck.Garvetra.Application
{
  public  class SigninPlaceMemberService : ServiceBase
    {
        private readonly ISigninPlaceMemberRepository _SigninPlaceMemberRepository;
        public SigninPlaceMemberService(Server.Application.ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _SigninPlaceMemberRepository = new Domain.Repository.SigninPlaceMemberRepository<Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }


    }
}
