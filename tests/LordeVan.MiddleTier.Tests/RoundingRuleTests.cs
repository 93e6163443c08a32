using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Rules;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    public class RoundingRuleTests
    {
        [Theory]
        [InlineData(RatingEnums.RATE_ROUNDING.QUARTER, 12.30, 12.50)]
        [InlineData(RatingEnums.RATE_ROUNDING.DOLLAR, 12.01, 13.00)]
        [InlineData(RatingEnums.RATE_ROUNDING.NICKEL, 12.05, 12.05)]
        [InlineData(RatingEnums.RATE_ROUNDING.NONE, 12.344, 12.34)]
        public void RoundsTheBaseRateUpToTheFactor(RatingEnums.RATE_ROUNDING factor, double rate, double expected)
        {
            var rounded = new CalculateBaseRateRounding().CalculateRounding((decimal)rate, factor, "Base");
            Assert.Equal((decimal)expected, rounded.Item1);
        }

        [Fact]
        public void FlatRateIsNotRounded()
        {
            var result = new CalculateBaseRateRounding().CalculateRoundingForNonFlatRate(true, 12.30m, RatingEnums.RATE_ROUNDING.DOLLAR, "Flat");
            Assert.Equal(12.30m, result.Item1);
            Assert.Equal("Flat", result.Item2);
        }
    }
}
