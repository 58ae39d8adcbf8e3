/*
 * Declares the cache contract that CacheStrategy implements. It covers plain and JSON values with
 * expiry, read-through Get overloads that build and store a value on a miss, hash, list and key
 * operations, and string helpers for repeat-submit and token keys.
 */
using System;
using System.Collections.Generic;

namespace Luck.Garvetra.CacheStrategy.Redis
{
    public interface ICacheStrategy
    {
        void Add<T>(string key, T value);
        void Add<T>(string key, T value, DateTime expiresAt);
        void Add<T>(string key, T value, int expiresSecond);
        T Get<T>(string key);
        void Remove(string key);
        /// <summary>
        /// The factory runs only when the key yields null, and any given expiry applies to the
        /// value it produces.
        /// </summary>
        T Get<T>(string key, Func<T> _CreateDataFunc);
        T Get<T>(string key, Func<T> _CreateDataFunc, DateTime expiresAt);
        T Get<T>(string key, Func<T> _CreateDataFunc, int expiresSecond);
        T Get<T>(string key, Func<string, T> _CreateDataFunc, string code);
        T Get<T>(string key, Func<string, T> _CreateDataFunc, string code, int expiresSecond);

        /// <summary>
        /// Here hashId is the Redis hash key and key is the field within it; the implementation
        /// names them key and hashFiled.
        /// </summary>
        bool Exist<T>(string hashId, string key);
        bool Set<T>(string hashId, string key, T t);
        bool Remove(string hashId, string key);
        T Get<T>(string hashId, string key);
        List<T> GetAll<T>(string hashId);
        Dictionary<string, T> GetAllWithKey<T>(string key);

        long ListRightPush(string key, string value);
        long ListRightPush<T>(string key, T value);
        string ListLeftPop(string key);
        T ListLeftPop<T>(string key);
        long ListLength(string key);
        bool KeyDelete(string key);
        long KeyDelete(IEnumerable<string> key);


        bool StringSet(string key, string value);
        string StringGet(string key);
        bool StringSet(string key, string value, DateTime expiry);
        bool StringDelete(string key);
        bool StringExist(string key);

        #region  防止用户重复提交

        /// <summary>
        /// Callers that omit expiresSecond get a 60-second window.
        /// </summary>
        bool StringNX(string key, string value, int expiresSecond = 60);
        string GetStringNX(string key);
        bool DeleteStringNX(string key);
        #endregion

        #region TokenAuth API认证

        bool StringSetNE(string key, string value);
        string StringGetNE(string key);
        bool StringDeleteNE(string key);

        #endregion

        /// <summary>
        /// 根据key值自增1
        /// </summary>
        long StringIncrement(string key);
    }

    public delegate object OrCache(out bool needCache);
}
