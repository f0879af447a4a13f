using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Stage.Com.Extend;

namespace Stage.Api.Controllers
{
    /// <summary>
    /// 博客仓储
    /// </summary>
    public interface IBlogsReposity
    {
        /// <summary>
        /// 获取前task页的博客
        /// </summary>
        Task<IEnumerable<MoBlog>> GetBlogs(int task);
    }

    /// <summary>
    /// 博客
    /// </summary>
    public class MoBlog
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Summary { get; set; }
        public string Author { get; set; }
        public string PublishTime { get; set; }
    }

    /// <summary>
    /// 博客园首页的博客: the site's address is ApiUrl of the BoKeYuan settings node; its list pages
    /// are {ApiUrl}/sitehome/p/{page}.
    /// </summary>
    public class BoKeYuan : PublicClass.ConfClass<BoKeYuan>, IBlogsReposity
    {
        public async Task<IEnumerable<MoBlog>> GetBlogs(int task)
        {
            using (var client = new HttpClient())
            {
                // The pages are fetched at the same time; the posts keep the order of the pages.
                var pages = await Task.WhenAll(Enumerable.Range(1, task).Select(async page =>
                    Parse(await client.GetStringAsync(string.Format("{0}/sitehome/p/{1}", ApiUrl, page)))));
                return pages.SelectMany(b => b).ToList();
            }
        }

        /// <summary>
        /// One MoBlog for each div.post-item of a list page.
        /// </summary>
        private static IEnumerable<MoBlog> Parse(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            var items = doc.DocumentNode.SelectNodes("//div[@class='post-item']");
            if (items == null)
            {
                return new List<MoBlog>();
            }
            return items.Select(item =>
            {
                var title = item.SelectSingleNode(".//a[@class='post-item-title']");
                return new MoBlog
                {
                    Title = Text(title),
                    Url = title == null ? null : title.GetAttributeValue("href", null),
                    Summary = Text(item.SelectSingleNode(".//p[@class='post-item-summary']")),
                    Author = Text(item.SelectSingleNode(".//a[@class='post-item-author']")),
                    PublishTime = Text(item.SelectSingleNode(".//span[@class='post-item-date']"))
                };
            }).ToList();
        }

        private static string Text(HtmlNode node)
        {
            return node == null ? null : HtmlEntity.DeEntitize(node.InnerText).Trim();
        }
    }
}
