/*
 * Evaluates two families of order-n Bessel-type functions of a real argument through chains of
 * private helpers. Each helper tests one condition and passes the shared ref value and errorCode
 * on to the next. ComputeBesselPair checks order and x, then uses a power series in x/2 with
 * leading term (x/2)^n/n!, or, when x exceeds both 12 and the order, an asymptotic series scaled
 * by e^x/sqrt(2πx). ComputeBesselWithTable accepts x in (0, 170] and gets its order-0 and order-1
 * values from fixed-length series when x is at most 1, or from polynomials in 1/x above that. It
 * then reaches higher orders by an upward recurrence. Neither entry point throws: failures come
 * back as a nonzero errorCode, and value holds whatever was assigned before the failing step.
 */
using System;


namespace CoilDesign
{
        /// <summary>
        /// The class has no fields, so every intermediate result moves between the helpers through
        /// ref and out parameters.
        /// </summary>
        class BesselFunctions
        {
                /// <summary>
                /// errorCode is 0 on success, 1 for a negative order, 2 for negative x, 3 when the
                /// leading term of the series drops below 1e-36, and 4 when the asymptotic path is
                /// reached with x of 170 or more.
                /// </summary>
                internal void ComputeBesselPair(double x, int order, out double value, out double errorCode)
                {
                        errorCode = 0;
                        // The initial 1 is the result for order 0 at x = 0, and it is the value
                        // the caller sees after errors 1, 2 and 4.
                        value = 1;
                        if ( order < 0 )
                        {
                                errorCode = 1;
                                return;
                        }

                        if ( order == 0 )
                        {
                                ComputeOrderZero(x, order, ref value, ref errorCode);
                                return;
                        }

                        ComputePositiveOrder(x, order, ref value, ref errorCode);
                }

                /// <summary>
                /// x = 0 is not special-cased for positive orders; it falls into the series with z
                /// = 0. Traced, order 1 gives value 0 with errorCode 0, while order 2 or more trips
                /// the underflow check and returns errorCode 3.
                /// </summary>
                private void ComputePositiveOrder(double x, int order, ref double value, ref double errorCode)
                {
                        if ( x < 0.0 )
                        {
                                errorCode = 2;
                                return;
                        }

                        if ( x >= 0.0 )
                        {
                                SelectMethod(x, order, ref value, ref errorCode);
                        }
                }

                private void ComputeOrderZero(double x, int order, ref double value, ref double errorCode)
                {
                        if ( x < 0.0 )
                        {
                                errorCode = 2;
                                return;
                        }

                        // At x = 0 the order-0 result is the initial value 1 with errorCode 0, and
                        // no series is evaluated.
                        if ( x == 0.0 )
                        {
                                return;
                        }

                        SelectMethod(x, order, ref value, ref errorCode);
                }

                private void SelectMethod(double x, int order, ref double value, ref double errorCode)
                {
                        // The tolerance is relative: both series stop once a term is no larger
                        // than tolerance times the running sum.
                        double tolerance = 1e-06;
                        // x = 12 still takes the series path; x = 12.5 moves on to the
                        // large-argument checks.
                        if ( x - 12.0 <= 0.0 )
                        {
                                ComputeSeries(x / 2.0, order, tolerance, ref value, ref errorCode);
                                return;
                        }

                        ComputeLargeArgument(x, order, tolerance, ref value, ref errorCode);
                }

                private void ComputeLargeArgument(double x, int order, double tolerance, ref double value, ref double errorCode)
                {
                        double term = 0;
                        double z = 0;
                        bool converged = false;
                        // The asymptotic form is used only when x is strictly greater than the
                        // order, so x = 15 with order 20 still goes to the series.
                        if ( x - order <= 0.0 )
                        {
                                ComputeSeries(x / 2.0, order, tolerance, ref value, ref errorCode);
                                return;
                        }

                        ComputeAsymptotic(x, order, tolerance, ref z, ref term, ref value, ref errorCode, ref converged);

                }

                private void ComputeSeries(double z, int order, double tolerance, ref double value, ref double errorCode)
                {
                        bool converged = false;
                        double term = 1.0;
                        // Negative orders are rejected upstream, so this branch serves order 0,
                        // whose leading term is the initial 1.
                        if ( order <= 0 )
                        {
                                SumSeries(order, tolerance, ref z, ref term, ref value, ref converged);
                                return;
                        }

                        ComputeSeriesLeadingTerm(z, order, tolerance, term, ref value, ref errorCode);
                }

                /// <summary>
                /// Builds the leading term z^n/n! one factor at a time and then hands it to
                /// SumSeries as the first term of the sum.
                /// </summary>
                private void ComputeSeriesLeadingTerm(double z, int order, double tolerance, double term, ref double value, ref double errorCode)
                {
                        bool converged = false;
                        for ( int i = 1 ; i <= order ; i++ )
                        {
                                double divisor = i;

                                // The check runs before each multiplication, so the product from
                                // the final iteration is never tested. With z = 0 and order 1, for
                                // example, the loop exits with term 0 and no error.
                                if ( Math.Abs(term) - 1e-36 < 0.0 )
                                {
                                        errorCode = 3;
                                        value = 0;
                                        return;
                                }

                                if ( Math.Abs(term) - 1e-36 >= 0.0 )
                                {
                                        term = term * z / divisor;
                                }
                        }

                        SumSeries(order, tolerance, ref z, ref term, ref value, ref converged);
                }

                /// <summary>
                /// Sums terms that each come from the previous one by the factor z²/(k(n+k)). For
                /// order 0 and z = 1: value starts at 1, then k = 1 adds 1 (total 2), k = 2 adds
                /// 0.25 (2.25), and k = 3 adds about 0.0278.
                /// </summary>
                private void SumSeries(int order, double tolerance, ref double z, ref double term, ref double value, ref bool converged)
                {
                        value = term;
                        // z is squared in place; because it is a ref parameter this changes the
                        // caller's variable, which no caller reads afterwards.
                        z *= z;
                        // If 1000 terms pass without meeting the tolerance, the loop ends with
                        // converged still false, and the partial sum is returned with no error
                        // code.
                        for ( int k = 1 ; k <= 1000 ; k++ )
                        {
                                if ( Math.Abs(term) - Math.Abs(value * tolerance) <= 0.0 )
                                {
                                        converged = true;
                                        return;
                                }

                                // Converts term k-1 into term k: dividing by k and by (n+k)
                                // advances both factorials in the denominator, while multiplying
                                // by z² raises the power.
                                double denominator = k * (order + k);
                                term *= (z / denominator);
                                value += term;
                        }
                }

                private void ComputeAsymptotic(double x, int order, double tolerance, ref double z, ref double term, ref double value, ref double errorCode, ref bool converged)
                {
                        // At x of 170 or more the asymptotic sum is not attempted: errorCode
                        // becomes 4 and value is left as it was.
                        if ( x - 170.0 < 0.0 )
                        {
                                SumAsymptotic(x, order, 4 * order * order, tolerance, ref z, ref term, ref value, ref errorCode, ref converged);
                                return;
                        }

                        if ( x - 170.0 >= 0.0 )
                        {
                                errorCode = 4;
                                converged = true;
                        }
                }

                private void SumAsymptotic(double x, int order, double fourOrderSquared, double tolerance, ref double z, ref double term, ref double value, ref double errorCode, ref bool converged)
                {
                        // With z = 1/(8x), each step multiplies the term by z·((2k-1)² − 4n²)/k.
                        // For n = 0 and x = 20 the first two terms after 1 are 0.00625 and about
                        // 0.000176.
                        z = 1.0 / (8.0 * x);
                        term = 1;
                        value = 1;
                        for ( int k = 1 ; k <= 30 ; k++ )
                        {
                                if ( Math.Abs(term) - Math.Abs(tolerance * value) <= 0.0 )
                                {
                                        // The e^x/sqrt(2πx) scale factor is applied only when the
                                        // sum converges within the 30 terms.
                                        value *= (Math.Exp(x) / Math.Sqrt(2 * Math.PI * x));
                                        converged = true;
                                        return;
                                }

                                double oddSquare = Math.Pow(2 * k - 1, 2.0);
                                term *= (z * (oddSquare - fourOrderSquared) / k);
                                value += term;
                        }

                        // After 30 unconverged terms, the partial asymptotic sum is discarded and
                        // replaced by the power series at x/2.
                        ComputeSeries(x / 2.0, order, tolerance, ref value, ref errorCode);
                }

                /// <summary>
                /// errorCode is 0 on success, 1 for a negative order, 2 for x of 0 or less, 3 for x
                /// above 170, and 4 when the recurrence exceeds 1e36. value is 0 for codes 1 to 3.
                /// </summary>
                internal void ComputeBesselWithTable(double x, int order, out double value, out double errorCode)
                {
                        // Index 0 is never used; indices 1 to 12 receive 1/x to the power of the
                        // index, and they are filled only when x exceeds 1.
                        double[] inversePowers = new double[13];
                        value = 0;
                        // errorCode starts at 1 so that the early negative-order return reports 1;
                        // SelectKMethod resets it to 0 once x has passed both range checks.
                        errorCode = 1;
                        if ( order < 0 )
                        {
                                return;
                        }

                        ValidateArgument(x, order, ref inversePowers, ref value, ref errorCode);
                }

                private void ValidateArgument(double x, int order, ref double[] inversePowers, ref double value, ref double errorCode)
                {
                        // Unlike ComputeBesselPair, zero is rejected here as well, since both the
                        // logarithm of x/2 and 1/x used further on are unbounded at 0.
                        if ( x <= 0.0 )
                        {
                                errorCode = 2;
                                return;
                        }

                        CheckRange(x, order, ref inversePowers, ref value, ref errorCode);
                }

                private void CheckRange(double x, int order, ref double[] inversePowers, ref double value, ref double errorCode)
                {
                        // The bound is inclusive, so x = 170 is still evaluated.
                        if ( x - 170.0 <= 0.0 )
                        {
                                SelectKMethod(x, order, ref inversePowers, ref value, ref errorCode);
                                return;
                        }

                        errorCode = 3;
                }

                private void SelectKMethod(double x, int order, ref double[] inversePowers, ref double value, ref double errorCode)
                {
                        errorCode = 0;
                        double k0 = 0.0;
                        double k1 = 0.0;
                        bool converged = false;
                        // x = 1 uses the small-argument series; anything above it uses the
                        // polynomials in 1/x.
                        if ( x - 1.0 <= 0.0 )
                        {
                                ComputeSmallArgument(x, order, ref k0, ref k1, ref value, ref errorCode, ref converged);
                                return;
                        }

                        PreparePolynomials(x, order, ref inversePowers, ref value, ref errorCode);
                }

                private void PreparePolynomials(double x, int order, ref double[] inversePowers, ref double value, ref double errorCode)
                {
                        // e^-x and sqrt(1/x) are computed once here and shared by the order-0 and
                        // order-1 polynomials.
                        double expNegX = Math.Exp(-x);
                        double inverseX = 1.0 / x;
                        double sqrtInverseX = Math.Sqrt(inverseX);
                        inversePowers[1] = inverseX;
                        for ( int p = 2 ; p <= 12 ; p++ )
                        {
                                inversePowers[p] = inversePowers[p - 1] * inverseX;
                        }

                        SelectPolynomial(x, order, expNegX, sqrtInverseX, ref inversePowers, ref value, ref errorCode);
                }

                private void SelectPolynomial(double x, int order, double expNegX, double sqrtInverseX, ref double[] inversePowers, ref double value, ref double errorCode)
                {
                        // Order 1 skips the order-0 polynomial and passes k0 = 0, which is never
                        // read because EvaluateK1Polynomial returns k1 directly for order 1.
                        if ( order - 1 != 0 )
                        {
                                EvaluateK0Polynomial(x, order, expNegX, sqrtInverseX, ref inversePowers, ref value, ref errorCode);
                                return;
                        }

                        double k0 = 0.0;
                        EvaluateK1Polynomial(x, order, expNegX, sqrtInverseX, k0, ref inversePowers, ref value, ref errorCode);
                }

                private void EvaluateK0Polynomial(double x, int order, double expNegX, double sqrtInverseX, ref double[] inversePowers, ref double value, ref double errorCode)
                {
                        // A degree-12 polynomial in 1/x times e^-x·sqrt(1/x) gives the order-0
                        // value. For order 0 this is the result; for higher orders it becomes the
                        // lower seed of the recurrence.
                        double k0 = expNegX * (1.2533141 - 0.1566642 * inversePowers[1] + 0.08811128 * inversePowers[2] - 0.09139095 * inversePowers[3] + 0.1344596 * inversePowers[4] - 0.229985 * inversePowers[5] + 0.379241 * inversePowers[6] - 0.5247277 * inversePowers[7] + 0.5575368 * inversePowers[8] - 0.4262633 * inversePowers[9] + 0.2184518 * inversePowers[10] - 0.06680977 * inversePowers[11] + 0.009189383 * inversePowers[12]) * sqrtInverseX;
                        if ( order < 0 )
                        {
                                CheckRange(x, order, ref inversePowers, ref value, ref errorCode);
                                return;
                        }

                        if ( order == 0 )
                        {
                                value = k0;
                                return;
                        }

                        EvaluateK1Polynomial(x, order, expNegX, sqrtInverseX, k0, ref inversePowers, ref value, ref errorCode);
                }

                private void EvaluateK1Polynomial(double x, int order, double expNegX, double sqrtInverseX, double k0, ref double[] inversePowers, ref double value, ref double errorCode)
                {
                        // The matching degree-12 polynomial gives the order-1 value. It is the
                        // result for order 1, and for order 2 or more it is the upper seed passed
                        // to ApplyRecurrence with k0.
                        double k1 = expNegX * (1.2533141 + 0.4699927 * inversePowers[1] - 0.1468583 * inversePowers[2] + 0.1280427 * inversePowers[3] - 0.1736432 * inversePowers[4] + 0.2847618 * inversePowers[5] - 0.4594342 * inversePowers[6] + 0.6283381 * inversePowers[7] - 0.6632295 * inversePowers[8] + 0.5050239 * inversePowers[9] - 0.2581304 * inversePowers[10] + 0.07880001 * inversePowers[11] - 0.01082418 * inversePowers[12]) * sqrtInverseX;
                        if ( order - 1 < 0 )
                        {
                                CheckRange(x, order, ref inversePowers, ref value, ref errorCode);
                                return;
                        }

                        if ( order - 1 == 0 )
                        {
                                value = k1;
                                return;
                        }

                        ApplyRecurrence(x, order, k0, k1, ref value, ref errorCode);
                }

                /// <summary>
                /// Steps upward with next = 2(i−1)·current/x + previous. For order 3: i = 2 gives
                /// 2·k1/x + k0, then i = 3 gives 4·(that)/x + k1.
                /// </summary>
                private void ApplyRecurrence(double x, int order, double previous, double current, ref double value, ref double errorCode)
                {
                        double next = 0.0;
                        for ( int i = 2 ; i <= order ; i++ )
                        {
                                next = 2 * (i - 1) * current / x + previous;
                                // Only the upper bound is tested. A step above 1e36 stops the loop
                                // with errorCode 4, and that oversized value is returned.
                                if ( next - 1e+36 <= 0.0 )
                                {
                                        previous = current;
                                        current = next;
                                        continue;
                                }

                                errorCode = 4;
                                value = next;
                                return;
                        }

                        // Callers reach this method only for order 2 or more, so next has been
                        // assigned by at least one iteration.
                        value = next;
                }

                /// <summary>
                /// halfX and logTerm are computed once and shared by both series. For order 1 the
                /// order-0 series is skipped, and k0 stays at the 0 it was given.
                /// </summary>
                private void ComputeSmallArgument(double x, int order, ref double k0, ref double k1, ref double value, ref double errorCode, ref bool converged)
                {
                        double halfX = x / 2.0;
                        double logTerm = 0.5772157 + Math.Log(halfX);
                        double halfXSquared = halfX * halfX;
                        if ( order - 1 != 0 )
                        {
                                SumK0Series(x, order, logTerm, halfX, halfXSquared, ref k0, ref k1, ref value, ref errorCode, ref converged);
                                return;
                        }

                        SumK1Series(x, order, logTerm, halfX, halfXSquared, ref k0, ref k1, ref value, ref errorCode, ref converged);
                }

                private void SumK0Series(double x, int order, double logTerm, double halfX, double halfXSquared, ref double k0, ref double k1, ref double value, ref double errorCode, ref bool converged)
                {
                        k0 = -logTerm;
                        double power = 1.0;
                        double inverseFactorialSquared = 1.0;
                        double harmonic = 0.0;

                        // Exactly six terms are added, with no tolerance test. Term k is
                        // (x/2)^(2k)/(k!)² times (H_k − logTerm), where H_k is the running sum 1 +
                        // 1/2 + … + 1/k.
                        for ( int k = 1 ; k <= 6 ; k++ )
                        {
                                double reciprocal = 1.0f / k;
                                power *= halfXSquared;
                                inverseFactorialSquared *= (reciprocal * reciprocal);
                                harmonic += reciprocal;
                                k0 += power * inverseFactorialSquared * (harmonic - logTerm);
                        }

                        FinishK0Series(x, order, logTerm, halfX, halfXSquared, power, inverseFactorialSquared, harmonic, ref k0, ref k1, ref value, ref errorCode, ref converged);
                }

                private void FinishK0Series(double x, int order, double logTerm, double halfX, double halfXSquared, double power, double inverseFactorialSquared, double harmonic, ref double k0, ref double k1, ref double value, ref double errorCode, ref bool converged)
                {
                        k0 += power * inverseFactorialSquared * (harmonic - logTerm);
                        // Order 0 finishes here; every other order also needs the order-1 series,
                        // either as its result or as the second recurrence seed.
                        if ( order != 0 )
                        {
                                SumK1Series(x, order, logTerm, halfX, halfXSquared, ref k0, ref k1, ref value, ref errorCode, ref converged);
                                return;
                        }

                        value = k0;
                        converged = true;
                }

                private void SumK1Series(double x, int order, double logTerm, double halfX, double halfXSquared, ref double k0, ref double k1, ref double value, ref double errorCode, ref bool converged)
                {
                        double power = halfX;
                        double inverseFactorialSquared = 1.0;
                        double harmonic = 1.0;
                        // Starts from 1/x plus the k = 1 term, with the power, the factorial
                        // factor and the harmonic sum already set to their k = 1 values.
                        k1 = 1.0 / x + power * (0.5 + logTerm - harmonic);
                        // Seven further terms, k = 2 to 8, are added, each again without a
                        // tolerance test.
                        for ( int k = 2 ; k <= 8 ; k++ )
                        {
                                power *= halfXSquared;
                                double reciprocal = 1.0 / k;
                                inverseFactorialSquared *= (reciprocal * reciprocal);
                                harmonic += reciprocal;
                                k1 += power * inverseFactorialSquared * (0.5 + (logTerm - harmonic) * k);
                        }

                        FinishSmallArgument(x, order, k0, k1, ref value, ref errorCode, ref converged);
                }

                private void FinishSmallArgument(double x, int order, double k0, double k1, ref double value, ref double errorCode, ref bool converged)
                {
                        // For order 2 or more, the two series values seed the same upward
                        // recurrence used on the polynomial path; order 1 returns k1 directly.
                        if ( order - 1 != 0 )
                        {
                                ApplyRecurrence(x, order, k0, k1, ref value, ref errorCode);
                                return;
                        }

                        value = k1;
                        converged = true;
                }
        }
}
