/*
 * Checks the Luck.Common extension methods and CommonUtil helpers on values each fact builds
 * itself. Money is held as a long count of hundredths, and times as yyyyMMddHHmmss or yyyyMMdd
 * numbers. Posted text dictionaries are mapped onto a DTO, and JSON keeps a fixed date form. Text
 * checks and splits come next, and DeepCopyByReflect last. The private Filter, Tag and Node
 * classes exist only as targets for the conversion and copy calls.
 */
using System;
using System.Collections.Generic;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Domain.Entities;
using Xunit;

namespace Luck.Tests.Core
{
    public class ExtensionTests
    {
        [Fact]
        public void MoneyIsKeptInHundredthsAndRoundedByTheConfiguredPrecision()
        {
            // ToMoney scales by 100 in both directions: 123.45 becomes 12345 and 12345 becomes
            // 123.45.
            Assert.Equal(12345L, 123.45m.ToMoney());
            Assert.Equal(123.45m, 12345L.ToMoney());
            // DiviOneHundred truncates rather than rounds, so 199 gives 1, not 2.
            Assert.Equal(1L, 199L.DiviOneHundred());
            Assert.Equal("12.5", 12.50m.RemoveZero());
            // Midpoints round away from zero: 5.857 at 0 places gives 6, and 2.345 at 2 places
            // gives 2.35, where banker's rounding would give 2.34.
            Assert.Equal(6m, 5.857m.Precision(0));
            Assert.Equal(2.35m, CommonUtil.Precision(2.345m, 2));
        }

        [Fact]
        public void TimesTravelAsNumbersAndBack()
        {
            var time = new DateTime(2024, 3, 5, 14, 7, 9);
            // ToLongValue packs the time as yyyyMMddHHmmss and ToShortValue as yyyyMMdd;
            // ToDateTimeByLong reads either length, and an 8-digit value gives midnight.
            Assert.Equal(20240305140709L, time.ToLongValue());
            Assert.Equal(20240305L, time.ToShortValue());
            Assert.Equal(time, 20240305140709L.ToDateTimeByLong());
            Assert.Equal(new DateTime(2024, 3, 5), 20240305L.ToDateTimeByLong());
            // Literal digits in the format survive, so this form builds an end-of-day bound from
            // any time on that day.
            Assert.Equal("2024-03-05 23:59:59", 20240305140709L.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59"));
            Assert.Equal("2024-03-05 14:07:09", "20240305140709".NumberToDate());
            Assert.Equal("2024-03-05", "20240305".NumberToShortDate());
            Assert.Equal(time, "20240305140709".ToDate().ToDateTime(DateTime.MinValue));
            // The week is taken to start on Sunday: the Tuesday used here maps back two days.
            Assert.Equal(new DateTime(2024, 3, 3), time.GetFirstDayOfThisWeek());
            Assert.Equal(new DateTime(2024, 2, 29), new DateTime(2024, 2, 10).GetLastDayOfThisMonth());
            // From 12:00:00 to 14:15:00 gives 2 hours and 15 minutes, written as Chinese text.
            Assert.Equal("2小时15分钟", CommonUtil.GetTimeLength(20240305120000L, 20240305141500L));
        }

        private class Filter
        {
            public int Page { get; set; }
            public string Name { get; set; }
            public List<int> Shops { get; set; }
            public DateTime? From { get; set; }
        }

        [Fact]
        public void RequestTextsFillADtoAndJsonKeepsTheApiDateForm()
        {
            // The lowercase "page" key still fills Page, and "[1,3]" is parsed as a JSON list. An
            // unparsable date leaves From null rather than throwing.
            var posted = new Dictionary<string, string> { { "page", "2" }, { "Name", "会员" }, { "Shops", "[1,3]" }, { "From", "not a date" } };
            var filter = posted.ConvertToEntity<Filter>();
            Assert.Equal(2, filter.Page);
            Assert.Equal("会员", filter.Name);
            Assert.Equal(new List<int> { 1, 3 }, filter.Shops);
            Assert.Null(filter.From);

            Assert.Equal("2", filter.ConvertToDic()["Page"]);
            string json = new Filter { From = new DateTime(2024, 5, 6, 7, 8, 9) }.ToJson();
            // ToJson writes dates as "yyyy-MM-dd HH:mm:ss", and ToObject reads that same form back
            // to the exact time.
            Assert.Contains("\"From\":\"2024-05-06 07:08:09\"", json);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), json.ToObject<Filter>().From);
        }

        [Fact]
        public void TextChecksAndCuts()
        {
            // Only an 11-digit number starting with 1 passes: ten digits fail, and so does a
            // leading 2.
            Assert.True("13800138000".IsMobile());
            Assert.False("1380013800".IsMobile());
            Assert.False("23800138000".IsMobile());
            Assert.Equal("007", 7.PushZero(3));
            // GetSubDecmail cuts to two decimals without rounding, giving 12.34 and not 12.35.
            Assert.Equal("12.34", "12.3456".GetSubDecmail());
            // The empty piece between the two colons is dropped.
            Assert.Equal(new[] { "10", "30" }, "10::30".SplitRemoveEmpty(":"));
            // SplitByLen cuts fixed-length pieces and keeps the shorter remainder as the last one.
            Assert.Equal(new[] { "abcd", "ef" }, CommonUtil.SplitByLen("abcdef", 4));
        }

        [Fact]
        public void ADeepCopyOfAnEntityKeepsTheFieldsOfItsBaseClasses()
        {
            var goodsClass = new GoodsClass { Id = "g1", CompID = 5, CreateTime = 20240305140709L, ClassName = "饮料", Sort = 3 };
            var copy = goodsClass.DeepCopyByReflect();
            Assert.Equal("g1", copy.Id);
            Assert.Equal(5, copy.CompID);
            Assert.Equal(20240305140709L, copy.CreateTime);
            Assert.Equal("饮料", copy.ClassName);
        }

        private class Tag
        {
            public string Text;
        }

        private class Node
        {
            /// <summary>
            /// A static field must come through a copy as the same object, not a new one.
            /// </summary>
            public static Tag Shared = new Tag { Text = "店" };
            public string Name;
            public Node Next;
        }

        [Fact]
        public void ADeepCopyLeavesStaticFieldsAloneAndEndsOnACycle()
        {
            var shared = Node.Shared;
            var first = new Node { Name = "甲" };
            first.DeepCopyByReflect();
            Assert.Same(shared, Node.Shared);

            // The two nodes point at each other. The copy must stop at the cycle and point its
            // second node back at the copy, not at the original.
            first.Next = new Node { Name = "乙", Next = first };
            var copy = first.DeepCopyByReflect();
            Assert.NotSame(first, copy);
            Assert.Equal("乙", copy.Next.Name);
            Assert.Same(copy, copy.Next.Next);
        }

        [Fact]
        public void ADeepCopyOfAListCopiesItsItemsInsteadOfLeavingThemOut()
        {
            var list = new List<GoodsClass> { new GoodsClass { ClassName = "饮料" } };
            var copy = list.DeepCopyByReflect();
            // The original item is changed after copying, so the copy keeps the old name only if
            // its items were cloned rather than shared.
            list[0].ClassName = "酒水";
            Assert.Equal("饮料", Assert.Single(copy).ClassName);
        }
    }
}
