internal static class LinearRegression
{
    /// <summary>
    /// Calculate the regression given the data
    /// </summary>
    /// <param name="x">X observations</param>
    /// <param name="y">Y observations</param>
    /// <param name="firstIndex">First index.</param>
    /// <param name="lastIndex">Last index.</param>
    /// <param name="determination">Output - R squared.</param>
    /// <param name="intercept">Estimated intercept.</param>
    /// <param name="slope">Estimated slope.</param>
    public static void ComputeLinearFit(double[] x, double[] y, int firstIndex, int lastIndex,
        out double determination, out double intercept, out double slope)
    {
        /* Underlying mathematics at http://en.wikipedia.org/wiki/Coefficient_of_determination
           and http://en.wikipedia.org/wiki/Linear_regression#Least_squares_estimation_using_precise_data_values
         */

        double sumX = 0;
        double sumY = 0;
        double sumXy = 0;
        double sumXx = 0;
        double sumYy = 0;

        double numberOfPoints = lastIndex - firstIndex;
        for (int i = firstIndex; i < lastIndex; i++)
        {
            double xValue = x[i];
            double yValue = y[i];

            sumXy += xValue * yValue;
            sumX += xValue;
            sumY += yValue;
            sumXx += xValue * xValue;
            sumYy += yValue * yValue;
        }

        // Now we have the sums, we need to put it all together to calculate the parameters
        double sumSquaresX = sumXx - sumX * sumX / numberOfPoints;
        double numerator = numberOfPoints * sumXy - sumX * sumY;
        double denominator = (numberOfPoints * sumXx - sumX * sumX) *
                             (numberOfPoints * sumYy - sumY * sumY);
        double sumCodeviates = sumXy - sumX * sumY / numberOfPoints;
        double meanX = sumX / numberOfPoints;
        double meanY = sumY / numberOfPoints;
        double correlation = numerator / System.Math.Sqrt(denominator);

        // Now we can put the numbers into the regression equations
        determination = correlation * correlation;
        intercept = meanY - sumCodeviates / sumSquaresX * meanX;
        slope = sumCodeviates / sumSquaresX;
    }
}
