/*
 * Web API endpoint, open to any origin through CORS, that returns blog entries from an injected
 * repository. The requested count is kept between 1 and 50.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;

namespace Stage.Api.Controllers
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class ValuesController : ApiController
    {
        private readonly IBlogsReposity _reposity;

        public ValuesController(IBlogsReposity reposity)
        {
            _reposity = reposity;
        }

        /// <summary>
        ///     Sample of how to query data
        /// </summary>
        public async Task<IEnumerable<MoBlog>> Get(int task = 6)
        {
            // A missing or non-positive count falls back to 6, and anything above 50 is capped, so
            // -3 becomes 6 and 80 becomes 50.
            if (task <= 0) task = 6;
            task = task > 50 ? 50 : task;
            var blogs = await _reposity.GetBlogs(task);

            return blogs;
        }
    }
}
