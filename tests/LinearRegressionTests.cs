using Xunit;

public class LinearRegressionTests
{
    [Fact]
    public void FitsAKnownLineWithinTheGivenRange()
    {
        double[] x = { 0, 1, 2, 3, 4, 5 };
        double[] y = { 99, 3, 5, 7, 9, -50 };

        LinearRegression.ComputeLinearFit(x, y, 1, 5, out var determination, out var intercept, out var slope);

        Assert.Equal(2, slope, 9);
        Assert.Equal(1, intercept, 9);
        Assert.Equal(1, determination, 9);
    }

    [Fact]
    public void ScatteredPointsFitWithLessDetermination()
    {
        double[] x = { 1, 2, 3, 4 };
        double[] y = { 1, 3, 2, 4 };

        LinearRegression.ComputeLinearFit(x, y, 0, 4, out var determination, out var intercept, out var slope);

        Assert.Equal(0.8, slope, 9);
        Assert.Equal(0.5, intercept, 9);
        Assert.Equal(0.64, determination, 9);
    }
}
