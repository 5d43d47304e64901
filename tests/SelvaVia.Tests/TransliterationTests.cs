/*
 * Checks the Devanagari and roman conversions: whole phrases both ways, the longest rule winning
 * and the fixed refusal text. It also checks T1C under rules given with setRules. Each test
 * instance runs initRules first.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace SelvaVia.Tests
{
    public class TransliterationTests
    {
        public TransliterationTests()
        {
            TCRMConventer.initRules();
        }

        [Fact]
        public void InterConventerConvertsBothWays()
        {
            Assert.Equal("धर्म बुद्ध", TcRmInterConventer.ToTC("dharma buddha"));
            Assert.Equal("dharma buddha", TcRmInterConventer.ToRM("धर्म बुद्ध"));
        }

        [Fact]
        public void LongestMatchWinsAndUnknownInputIsRefused()
        {
            // "kha" is one letter, not "k" + "ha"; "ai" is one vowel sign.
            Assert.Equal("खै", TCRMConventer.ConvertToTC("khai"));
            Assert.Equal("khai", TCRMConventer.ConvertToRM("खै"));
            Assert.Equal("॥", TCRMConventer.ConvertToTC("//"));
            // Input that no rule covers returns this fixed message instead of a partial result.
            Assert.Equal("不符合转换规则", TCRMConventer.ConvertToTC("bux"));
            Assert.Equal("不符合转换规则", TCRMConventer.ConvertToRM("बx"));
        }

        [Fact]
        public void T1CUsesTheRulesSetAndTheFollowingA()
        {
            TCRMConventer.setRules(new List<Tuple<string, string, string>>
            {
                Tuple.Create("k", "क्", "क"),
                Tuple.Create("r", "र्", "र"),
            });
            // A consonant followed by a takes the third form, and otherwise the halant form. "KAr"
            // gives क then र्, and "kra" gives क् then र; uppercase input is accepted.
            Assert.Equal("कर्", TCRMConventer.ConvertToT1C("KAr"));
            Assert.Equal("क्र", TCRMConventer.ConvertToT1C("kra"));
            Assert.Equal("不符合转换规则", TCRMConventer.ConvertToT1C("kx"));
        }
    }
}
