/*
 * Wraps a shared StackExchange.Redis IDatabase as a cache for plain strings, JSON-serialized
 * objects, hashes and lists. Most methods first rewrite the key: AddKeyPrefix puts
 * RedisManager.DefaultKey in front, GetMuluName puts "repeatsubmitkey:" in front, and the
 * repeat-submit and token regions build "global:" keys directly. Keys already starting with
 * "global:" pass both prefix helpers unchanged. Values other than strings go through
 * Newtonsoft.Json on write and read, so a cached type must round-trip through JSON. The Get
 * overloads that take a factory read first and only on a null result build the value and store it
 * through Add.
 */
using Luck.Common.Redis;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StackExchange.Redis;

namespace Luck.Garvetra.CacheStrategy.Redis
{
    public class CacheStrategy : ICacheStrategy
    {
        /// <summary>
        /// Static, so every instance reads and writes the same database handle.
        /// </summary>
        private static volatile IDatabase _RedisCache = null;

        //锁
        private static Object cachelocker = new Object();

        public CacheStrategy()
        {
            // Assigned on every construction, so creating an instance also changes the handle that
            // existing instances use.
            _RedisCache = RedisManager.GetClient();
        }
        /// <summary>
        /// 添加到缓存(默认一小时)
        /// </summary>
        public void Add<T>(string key, T value)
        {
            // 60 * 60 = 3600 seconds, one hour.
            this.Add(key, value, 60 * 60);
        }

        public void Add<T>(string key, T value, int expiresSecond)
        {
            key = AddKeyPrefix(key);
            lock (cachelocker)
            {
                // Strings are stored as they are rather than as JSON, so Add("k", "abc") stores
                // abc while Add("k", 5) stores the JSON text 5; Get applies the same type test to
                // read them back.
                if (typeof(T).Name == "String")
                {
                    _RedisCache.StringSet(key, value.ToString(), TimeSpan.FromSeconds(expiresSecond));
                }
                else
                {
                    string str = JsonConvert.SerializeObject(value);
                    _RedisCache.StringSet(key, str, TimeSpan.FromSeconds(expiresSecond));
                }
            }
        }

        /// <summary>
        /// 添加到缓存(设置到期时间)
        /// </summary>
        public void Add<T>(string key, T value, DateTime expiresAt)
        {
            // The expiry is measured from local DateTime.Now: an expiresAt ten minutes ahead gives
            // a 600-second expiry.
            TimeSpan timeSpan = expiresAt.Subtract(DateTime.Now);
            key = AddKeyPrefix(key);
            lock (cachelocker)
            {
                // This overload serializes every type to JSON, strings included.
                string str = JsonConvert.SerializeObject(value);
                _RedisCache.StringSet(key, str, timeSpan);
            }
        }

        /// <summary>
        /// 得到缓存
        /// </summary>
        public T Get<T>(string key)
        {
            key = AddKeyPrefix(key);
            string redisValue = _RedisCache.StringGet(key);
            // A missing key or an empty stored string yields default(T); otherwise strings come
            // back raw and other types are deserialized from JSON, mirroring the write side in
            // Add.
            return string.IsNullOrEmpty(redisValue)
                ? default(T)
                : typeof(T).Name == "String"
                    ? (T)(object)redisValue
                    : JsonConvert.DeserializeObject<T>(redisValue);
        }

        public void Remove(string key)
        {
            key = AddKeyPrefix(key);
            lock (cachelocker)
            {
                _RedisCache.KeyDelete(key);
            }
        }

        public T Get<T>(string key, Func<T> _CreateDataFunc)
        {
            T result = this.Get<T>(key);
            // A miss is detected only as a null from Get, so a stored value that deserializes to
            // null also runs the factory; the result is then cached for the default hour through
            // Add.
            if (result == null)
            {
                result = _CreateDataFunc.Invoke();
                this.Add<T>(key, result);
            }
            return result;
        }

        public T Get<T>(string key, Func<T> _CreateDataFunc, int expiresSecond)
        {
            T result = this.Get<T>(key);
            if (result == null)
            {
                result = _CreateDataFunc.Invoke();
                this.Add<T>(key, result, expiresSecond);
            }
            return result;
        }

        public T Get<T>(string key, Func<T> _CreateDataFunc, DateTime expiresAt)
        {
            T local = this.Get<T>(key);
            if (local == null)
            {
                local = _CreateDataFunc();
                this.Add<T>(key, local, expiresAt);
            }
            return local;
        }

        public T Get<T>(string key, Func<string, T> _CreateDataFunc, string code)
        {
            T result = this.Get<T>(key);
            if (result == null)
            {
                // The code argument is only passed to the factory; it is not part of the cache
                // key.
                result = _CreateDataFunc.Invoke(code);
                this.Add<T>(key, result);
            }
            return result;
        }

        public T Get<T>(string key, Func<string, T> _CreateDataFunc, string code, int expiresSecond)
        {
            T result = this.Get<T>(key);
            if (result == null)
            {
                result = _CreateDataFunc.Invoke(code);
                this.Add<T>(key, result, expiresSecond);
            }
            return result;
        }

        /// <summary>
        /// 判断某个数据是否已经被缓存
        /// </summary>
        public bool Exist<T>(string key, string hashFiled)
        {
            // Only the hash key gets the prefix; the field name is used as given.
            key = AddKeyPrefix(key);
            return _RedisCache.HashExists(key, hashFiled);
        }

        /// <summary>
        /// 存储数据到hash表
        /// </summary>
        public bool Set<T>(string key, string hashFiled, T t)
        {
            key = AddKeyPrefix(key);
            string str = JsonConvert.SerializeObject(t);
            // Overwrites an existing field; HashSet returns true only when the field was newly
            // created.
            return _RedisCache.HashSet(key, hashFiled, str);
        }

        /// <summary>
        /// 移除指定ID的缓存
        /// </summary>
        public bool Remove(string key, string hashFiled)
        {
            key = AddKeyPrefix(key);
            return _RedisCache.HashDelete(key, hashFiled);
        }
        /// <summary>
        /// 根据key获取单个对象
        /// </summary>
        public T Get<T>(string key, string hashFiled)
        {
            key = AddKeyPrefix(key);

            string value = _RedisCache.HashGet(key, hashFiled);
            T result = default(T);
            // A blank or missing field gives default(T) instead of a JSON parse.
            if (!string.IsNullOrWhiteSpace(value))
            {
                result = JsonConvert.DeserializeObject<T>(value);
            }

            return result;
        }

        /// <summary>
        /// 根据key获取所有对象
        /// </summary>
        public List<T> GetAll<T>(string key)
        {
            key = AddKeyPrefix(key);
            var result = new List<T>();

            // A missing hash gives an empty list, never null.
            var values = _RedisCache.HashValues(key);
            if (values != null && values.Count() > 0)
            {
                foreach (var item in values)
                {
                    var model = JsonConvert.DeserializeObject<T>(item);
                    result.Add(model);
                }
            }
            return result;
        }

        public Dictionary<string, T> GetAllWithKey<T>(string key)
        {
            key = AddKeyPrefix(key);
            var result = new Dictionary<string, T>();

            var hashEntrys = _RedisCache.HashGetAll(key);
            if (hashEntrys != null && hashEntrys.Length > 0)
            {
                foreach (var arr in hashEntrys)
                {
                    // Each field name becomes the dictionary key, and its JSON value is
                    // deserialized to T.
                    var model = JsonConvert.DeserializeObject<T>(arr.Value);
                    result.Add(arr.Name, model);
                }
            }
            return result;
        }

        static String AddKeyPrefix(string key)
        {
            // Example: "global:x" stays "global:x", while "orders" becomes DefaultKey + ":orders".
            if (key.StartsWith("global:"))
                return key;
            else
            {
                return String.Format("{0}:{1}", RedisManager.DefaultKey, key);
            }
        }

        /// <summary>
        /// 向列表添加数据
        /// </summary>
        public long ListRightPush(string key, string value)
        {
            key = AddKeyPrefix(key);
            // Stores the string raw, while the generic overload stores JSON; ListLeftPop and
            // ListLeftPop<T> read them back. Returns the list length after the push.
            return _RedisCache.ListRightPush(key, value);
        }

        /// <summary>
        /// 向列表添加数据
        /// </summary>
        public long ListRightPush<T>(string key, T value)
        {
            key = AddKeyPrefix(key);
            string str = JsonConvert.SerializeObject(value);
            return _RedisCache.ListRightPush(key, str);
        }

        /// <summary>
        /// 获取列表第一个数据，并移除
        /// </summary>
        public string ListLeftPop(string key)
        {
            key = AddKeyPrefix(key);
            return _RedisCache.ListLeftPop(key);
        }

        /// <summary>
        ///  获取列表第一个数据，并移除
        /// </summary>
        public T ListLeftPop<T>(string key)
        {
            key = AddKeyPrefix(key);
            var value = _RedisCache.ListLeftPop(key);

            // The popped value is taken as UTF-8 bytes and parsed as JSON; an empty list yields no
            // value, which Deserialize turns into default(T).
            return Deserialize<T>((byte[])value);
        }

        /// <summary>
        /// 获取指定key的List长度
        /// </summary>
        public long ListLength(string key)
        {
            key = AddKeyPrefix(key);
            return _RedisCache.ListLength(key);
        }

        /// <summary>
        /// 删除指定ID的缓存
        /// </summary>
        public bool KeyDelete(string key)
        {
            key = AddKeyPrefix(key);
            return _RedisCache.KeyDelete(key);
        }

        /// <summary>
        /// 批量删
        /// </summary>
        public long KeyDelete(IEnumerable<string> key)
        {

            // Each key is prefixed like a single-key delete; the result is the number of keys
            // Redis actually removed.
            List<RedisKey> _Key = key.Select(x => (RedisKey)AddKeyPrefix(x)).ToList();
            return _RedisCache.KeyDelete(_Key.ToArray());
        }

        private static T Deserialize<T>(byte[] data)
        {
            if (data == null)
                return default(T);

            var json = Encoding.UTF8.GetString(data);
            return JsonConvert.DeserializeObject<T>(json);
        }

        public bool StringSet(string key, string value)
        {
            key = GetMuluName(key);
            return _RedisCache.StringSet(key, value);
        }
        private String GetMuluName(string key)
        {
            if (key.StartsWith("global:"))
                return key;
            else
            {
                // Unlike AddKeyPrefix, this format adds a second colon: "abc" becomes
                // "repeatsubmitkey::abc", a different key from the "global:repeatsubmitkey:abc"
                // that StringNX uses.
                return String.Format("{0}:{1}", "repeatsubmitkey:", key);
            }
        }

        public string StringGet(string key)
        {
            key = GetMuluName(key);
            return _RedisCache.StringGet(key).ToString();
        }

        public bool StringSet(string key, string value, DateTime expiry)
        {
            DateTime now = DateTime.Now;

            // As in Add, the expiry is measured from local DateTime.Now.
            var span = expiry - now;
            key = GetMuluName(key);
            return _RedisCache.StringSet(key, value, span);
        }

        public bool StringDelete(string key)
        {
            key = GetMuluName(key);
            // An expiry a minute in the past makes Redis remove the key at once; the result is
            // false when the key did not exist.
            return _RedisCache.KeyExpire(key, DateTime.Now.AddMinutes(-1));
        }

        public bool StringExist(string key)
        {
            key = GetMuluName(key);
            return _RedisCache.KeyExists(key);
        }

        #region  防止用户重复提交

        public bool StringNX(string key, string value, int expiresSecond = 60)
        {
            // The "global:" prefix keeps these keys apart from both AddKeyPrefix and GetMuluName,
            // so only the three methods in this region reach them.
            key = "global:" + "repeatsubmitkey:" + key;
            // The value is written only when the key is absent and expires after expiresSecond
            // seconds (60 unless given), so a second submit within that window gets false.
            return _RedisCache.StringSet(key, value, TimeSpan.FromSeconds(expiresSecond), When.NotExists);
        }

        public string GetStringNX(string key)
        {
            key = "global:" + "repeatsubmitkey:" + key;
            return _RedisCache.StringGet(key).ToString();
        }

        public bool DeleteStringNX(string key)
        {
            key = "global:" + "repeatsubmitkey:" + key;
            return _RedisCache.KeyDelete(key);
        }
        #endregion

        #region TokenAuth API认证
        public bool StringSetNE(string key, string value)
        {
            key = "global:" + key;
            // No expiry is set, so a token key stays until StringDeleteNE removes it; a second set
            // for the same key returns false and keeps the first value.
            return _RedisCache.StringSet(key, value, when: When.NotExists);
        }

        public string StringGetNE(string key)
        {
            key = "global:" + key;
            return _RedisCache.StringGet(key).ToString();
        }

        public bool StringDeleteNE(string key)
        {
            key = "global:" + key;
            return _RedisCache.KeyDelete(key);
        }
        #endregion

        /// <summary>
        /// 根据key值自增1
        /// </summary>
        public long StringIncrement(string key)
        {
            // The key is used without any prefix. Once the counter reaches 512 the key is deleted,
            // so that call returns 512 and the next call returns 1.
            var result = _RedisCache.StringIncrement(key);
            if (result >= 512) //执行512次重置
                _RedisCache.KeyDelete(key);
            return result;
        }
    }

}
