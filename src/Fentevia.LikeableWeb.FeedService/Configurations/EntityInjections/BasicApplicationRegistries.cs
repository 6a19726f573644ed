/*
 * Implements IEntityInjection without doing any work: IsInjected always reports true and Inject
 * does nothing, so neither uses the database it receives.
 */
namespace Fentevia.LikeableWeb.FeedService.Configurations.EntityInjections
{
    using Data;

    /*
     * Basic injections for application
     * */
    public class BasicApplicationRegistries : IEntityInjection
    {
        public bool IsInjected(ILikeableWebDatabase likeableWebDatabase)
        {
            return true;
        }

        public void Inject(ILikeableWebDatabase likeableWebDatabase)
        {
        }
    }
}
