/*
 * Unit tests of the Stage.Com.Extend helpers, run in-process: the Redis cache, the two captcha
 * generators, the MD5 helpers, the XML settings reader of PublicClass.ConfClass and the object
 * lifetimes of PublicClass.DesignPattern. The cache tests need a reachable Redis server. Each test
 * uses a fresh key, so tests never read each other's data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Stage.Com.Extend;
using Xunit;

namespace Stage.Tests
{
    public class RedisCacheTests : TestBase
    {
        /// <summary>
        /// CacheRepository picks the cache by CacheType, and the first test checks that this one is
        /// a RedisCache.
        /// </summary>
        private readonly BaseCache cache = CacheRepository.Current(CacheType.RedisCache);
        /// <summary>
        /// xUnit builds a new instance for every test, so every test gets its own key of 32 hex
        /// digits.
        /// </summary>
        private readonly string key = "test_" + Guid.NewGuid().ToString("N");

        public class MoItem
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void ValueReadsBackWhicheverFlagWroteItAndIsRemoved()
        {
            Assert.IsType<RedisCache>(cache);
            Assert.Null(cache.GetCache<MoItem>(key, true));
            // The value is written with isJson false and read back with both flag values, so the
            // flag must not change how a value is stored or read.
            Assert.True(cache.SetCache(key, new MoItem { Id = 7, Name = "七" }, 1, false));
            Assert.Equal("七", cache.GetCache<MoItem>(key, true).Name);
            Assert.Equal(7, cache.GetCache<MoItem>(key, false).Id);
            Assert.True(cache.AddExpire(key, 5));
            Assert.True(cache.Remove(key));
            Assert.Null(cache.GetCache<MoItem>(key, false));
            // Setting an expiry on a key that no longer exists reports false.
            Assert.False(cache.AddExpire(key, 5));
        }

        [Fact]
        public void ExpiredValueIsGone()
        {
            cache.SetCache(key, new MoItem { Id = 1 }, 1);
            // An expiry of 0 minutes takes effect at once, so the next read finds nothing.
            Assert.True(cache.AddExpire(key, 0));
            Assert.Null(cache.GetCache<MoItem>(key));
        }

        [Fact]
        public void HashAndQueue()
        {
            Assert.Empty(cache.GetHashValues(key));
            Assert.True(cache.SetHashCache(key, "a", new MoItem { Id = 1 }, 1));
            Assert.True(cache.SetHashCache(key, "b", new MoItem { Id = 2 }, 1));
            // Writing field a again overwrites it, so the hash holds two fields: a, with Id 3, and
            // b.
            Assert.True(cache.SetHashCache(key, "a", new MoItem { Id = 3 }, 1));
            Assert.Equal(3, cache.GetHashValue<MoItem>(key, "a").Id);
            Assert.Null(cache.GetHashValue<MoItem>(key, "c"));
            Assert.Equal(2, cache.GetHashValues(key).Count);
            cache.Remove(key);

            Assert.Equal(0, cache.GetListCount(key));
            // A hash and a queue under one key name must exist side by side: pushing to the queue
            // leaves the hash field readable.
            Assert.True(cache.SetHashCache(key, "a", new MoItem { Id = 1 }, 1));
            Assert.True(cache.SetQueueOnList(key, "x"));
            Assert.True(cache.SetQueueOnList(key, "y"));
            Assert.Equal(2, cache.GetListCount(key));
            Assert.Equal(1, cache.GetHashValue<MoItem>(key, "a").Id);
            cache.Remove(key);
        }
    }

    public class ValidateCodeTests : TestBase
    {
        private static bool IsJpeg(byte[] bytes)
        {
            // A JPEG starts with the bytes 0xFF and 0xD8.
            return bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8;
        }

        [Fact]
        public void FixedAndRandomCodes()
        {
            string code = null;
            Assert.True(IsJpeg(ValidateCode.GetValidateCodeStream(ref code, "4|3|2|1", 4, 18, 120, 30)));
            Assert.Equal("4321", code);
            Assert.True(IsJpeg(ValidateCode.GetValidateCodeStream(ref code, "", 5, 18, 120, 30)));
            Assert.Equal(5, code.Length);
            Assert.Matches("^[2-9A-HJ-NP-Z]{5}$", code);
        }

        [Fact]
        public void PictureTilesLieInsideTheImageWithoutOverlapAndOneIsChosen()
        {
            var init = ValidateCode.GetInitImgCode();
            Assert.True(Directory.Exists(Path.Combine(ValidateCode.ImgCodePath, init.IndexType)));
            Assert.False(string.IsNullOrWhiteSpace(init.Index));

            // Tile placement is random, so the layout checks run five times.
            for (int n = 0; n < 5; n++)
            {
                var codes = new List<MoImgCode>();
                var bytes = ValidateCode.CreateImgValidateStream(init.IndexType, ref codes, 283, 181, 8);
                Assert.True(IsJpeg(bytes));
                Assert.Equal(8, codes.Count);
                Assert.Contains(codes, b => b.IsChoice);
                // A tile is chosen exactly when its category is the one returned by
                // GetInitImgCode.
                Assert.All(codes, b => Assert.Equal(b.IndexType == init.IndexType, b.IsChoice));
                foreach (var b in codes)
                {
                    Assert.True(b.Point_A.X >= 0 && b.Point_A.Y >= 0 && b.Point_B.X <= 283 && b.Point_B.Y <= 181);
                    Assert.True(b.Point_A.X < b.Point_B.X && b.Point_A.Y < b.Point_B.Y);
                    // Two tiles overlap when both their x ranges and their y ranges intersect. The
                    // strict comparisons let tiles share an edge.
                    Assert.DoesNotContain(codes, o => o != b && o.Point_A.X < b.Point_B.X && b.Point_A.X < o.Point_B.X
                        && o.Point_A.Y < b.Point_B.Y && b.Point_A.Y < o.Point_B.Y);
                }
            }
        }
    }

    public class Md5ExtendTests : TestBase
    {
        [Fact]
        public void HashVerifyAndSessionIds()
        {
            // For "abc" the expected hash is the standard MD5 digest in lower-case hex.
            // Verification ignores the case of the hash and fails when the hash is null.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Extend.GetMd5Hash("abc"));
            Assert.True(Md5Extend.VerifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(Md5Extend.VerifyMd5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
            Assert.False(Md5Extend.VerifyMd5Hash("abc", null));
            // Session ids differ on each call with the same input, yet always have the shape of 32
            // lower-case hex digits.
            Assert.NotEqual(Md5Extend.GetSidMd5Hash("u"), Md5Extend.GetSidMd5Hash("u"));
            Assert.Matches("^[0-9a-f]{32}$", Md5Extend.GetSidMd5Hash("u"));
        }
    }

    public class ConfClassTests : TestBase
    {
        /// <summary>
        /// The node that is read is WeldaRex/DemoApi, named after the derived class, as the
        /// exception message checked below shows.
        /// </summary>
        public class DemoApi : PublicClass.ConfClass<DemoApi>
        {
            public DemoApi() { }
            public DemoApi(string path) : base(path, "") { }
        }

        [Fact]
        public void ReadsItsNodeAndNamesAMissingOne()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<WeldaRex><DemoApi><UserName>u</UserName><UserPwd>p</UserPwd><ApiUrl>http://localhost:1</ApiUrl><ApiKey>k</ApiKey></DemoApi></WeldaRex>");
            var api = new DemoApi(path);
            Assert.Equal("u", api.UserName);
            Assert.Equal("p", api.UserPwd);
            Assert.Equal("http://localhost:1", api.ApiUrl);
            Assert.Equal("k", api.ApiKey);

            File.WriteAllText(path, "<WeldaRex><Other /></WeldaRex>");
            // A file without the node throws, and the message names both the file and the node
            // path.
            var ex = Assert.Throws<Exception>(() => new DemoApi(path));
            Assert.Contains(path, ex.Message);
            Assert.Contains("WeldaRex/DemoApi", ex.Message);
            File.Delete(path);

            // Without a settings file nothing is read, and nothing fails.
            Assert.Null(new DemoApi(path).ApiUrl);
            // After the file is deleted, reading finds nothing and throws nothing. Without an
            // explicit path, HttpClass looks for Conf/WeldaRex.xml under the application base
            // directory.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Conf", "WeldaRex.xml"), new PublicClass.HttpClass().ConfPath);
        }
    }

    public class LifetimeTests : TestBase
    {
        public class MoService { }

        /// <summary>
        /// Runs get on a new thread; Join makes sure result has been written before it is returned.
        /// </summary>
        private static T OnOtherThread<T>(Func<T> get)
        {
            T result = default(T);
            var thread = new Thread(() => result = get());
            thread.Start();
            thread.Join();
            return result;
        }

        [Fact]
        public void ScopedSingletonAndTransient()
        {
            var pattern = new PublicClass.DesignPattern();
            var scoped = pattern.Scoped<MoService>();
            Assert.Same(scoped, pattern.Scoped<MoService>());
            // Scoped gives one instance per thread, Singleton gives one instance shared by all
            // threads, and Transient gives a new instance on each call.
            Assert.NotSame(scoped, OnOtherThread(() => pattern.Scoped<MoService>()));

            var singleton = pattern.Singleton<MoService>();
            Assert.Same(singleton, OnOtherThread(() => pattern.Singleton<MoService>()));

            Assert.NotSame(pattern.Transient<object, MoService>(), pattern.Transient<object, MoService>());

            var publicClass = new PublicClass();
            Assert.Same(publicClass.Singleton<MoService>(), publicClass.Singleton<MoService>());
            Assert.IsType<MoService>(publicClass.FactoryNew<object, MoService>());
        }
    }
}
