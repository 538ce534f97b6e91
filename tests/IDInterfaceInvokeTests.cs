/*
 * Runs ReadCardId against card data that each test writes to a fresh temp folder named by the
 * TERMB_CARD environment variable. That variable is process-wide, so the class runs non-parallel
 * and each test calls PlaceCard first, which keeps it from seeing the previous test's card.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using NUnit.Framework;

namespace IdHuaShi.Tests
{
    // One class run in order: the reader stand-in holds one state.
    [NonParallelizable]
    public class IDInterfaceInvokeTests
    {
        static string PlaceCard(string sex, bool withPhoto = true)
        {
            string card = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(card);
            // Writes nine GB2312 lines in the same order as the driver's nine getters, from name
            // through end date.
            File.WriteAllLines(Path.Combine(card, "wz.txt"), new[] { "张三", sex, "汉", "1990-03-15",
                "北京市东城区景山前街4号", "110101199003151234", "北京市公安局", "20150101", "20350101" },
                Encoding.GetEncoding("GB2312"));
            // Leaving out zp.bmp lets a test fail at the last read stage while the card text still
            // loads.
            if (withPhoto)
                File.WriteAllBytes(Path.Combine(card, "zp.bmp"), new byte[] { 66, 77, 1, 2, 3 });
            Environment.SetEnvironmentVariable("TERMB_CARD", card);
            return card;
        }

        [Test]
        public void ReadCardId_ReturnsTheCardsFields()
        {
            PlaceCard("男");
            Hashtable ht;
            Assert.AreEqual("Success", new IDInterfaceInvoke().ReadCardId("1", out ht));
            Assert.AreEqual("张三", ht["Name"]);
            Assert.AreEqual((short)1, ht["Sex"]);
            Assert.AreEqual("110101199003151234", ht["CertNo"]);
            Assert.AreEqual(new DateTime(1990, 3, 15), ht["Birthday"]);
            Assert.AreEqual("北京市东城区景山前街4号", ht["Address"]);
            Assert.AreEqual(new byte[] { 66, 77, 1, 2, 3 }, ht["Photo"]);
            // The photo must come back only as bytes in the table, with no copy left under the
            // base directory.
            Assert.IsFalse(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "IDReader/IdHuaShi/ZP.bmp"));
        }

        [Test]
        public void ReadCardId_MapsFemaleSexTo0()
        {
            PlaceCard("女");
            Hashtable ht;
            new IDInterfaceInvoke().ReadCardId("1", out ht);
            Assert.AreEqual((short)0, ht["Sex"]);
        }

        /// <summary>
        /// Each case breaks one stage: port "99" becomes driver port 1099, which is outside 1001 to
        /// 1016; the second case removes wz.txt; the third leaves out zp.bmp.
        /// </summary>
        [TestCase("99", true, true, "读卡初始化数据失败")]
        [TestCase("1", false, true, "未放卡或卡片放置不正确")]
        [TestCase("1", true, false, "读卡失败")]
        public void ReadCardId_ThrowsTheStagesMessage(string port, bool cardText, bool photo, string message)
        {
            string card = PlaceCard("男", photo);
            if (!cardText)
                File.Delete(Path.Combine(card, "wz.txt"));
            Hashtable ht;
            var ex = Assert.Throws<Exception>(() => new IDInterfaceInvoke().ReadCardId(port, out ht));
            Assert.AreEqual(message, ex.Message);
        }
    }
}
