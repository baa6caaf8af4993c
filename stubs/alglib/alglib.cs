// Stand-in for the ALGLIB numerical library's k-means clustering (clusterizer... functions and
// kmeansreport): a real k-means (k-means++ seeding, Lloyd iterations, best of several restarts),
// written for this project.
using System;

public class alglib
{
    /// Clusterizer settings and the points to cluster.
    public class clusterizerstate
    {
        public double[,] xy = new double[0, 0];
        public int npoints;
        public int nfeatures;
        public int disttype = 2;
        public int restarts = 1;
        public int maxits;
        public int seed = 1;
    }

    /// Result of a k-means run. terminationtype is 1 on success, -3 when there are fewer points
    /// than clusters (or no clusters), -5 when the distance type is not Euclidean (2).
    public class kmeansreport
    {
        public int npoints;
        public int nfeatures;
        public int terminationtype;
        public int iterationscount;
        public double energy;
        public int k;
        /// Cluster centres, one row per cluster.
        public double[,] c = new double[0, 0];
        /// Cluster index of each point.
        public int[] cidx = new int[0];
    }

    public static void clusterizercreate(out clusterizerstate s)
    {
        s = new clusterizerstate();
    }

    /// Sets the points (one per row of xy) and the distance type (2 = Euclidean, the only one
    /// k-means accepts).
    public static void clusterizersetpoints(clusterizerstate s, double[,] xy, int disttype)
    {
        s.npoints = xy.GetLength(0);
        s.nfeatures = xy.GetLength(1);
        s.xy = (double[,])xy.Clone();
        s.disttype = disttype;
    }

    /// Sets how many times k-means is restarted from new seeds (the best run is kept) and the
    /// iteration limit of each run (0 = until it settles).
    public static void clusterizersetkmeanslimits(clusterizerstate s, int restarts, int maxits)
    {
        s.restarts = Math.Max(1, restarts);
        s.maxits = Math.Max(0, maxits);
    }

    public static void clusterizerrunkmeans(clusterizerstate s, int k, out kmeansreport rep)
    {
        rep = new kmeansreport();
        rep.npoints = s.npoints;
        rep.nfeatures = s.nfeatures;
        rep.k = k;
        if (s.disttype != 2)
        {
            rep.terminationtype = -5;
            return;
        }
        if (k < 1 || s.npoints < k || s.nfeatures < 1)
        {
            rep.terminationtype = -3;
            return;
        }

        Random random = new Random(s.seed);
        double bestEnergy = double.MaxValue;
        for (int run = 0; run < s.restarts; run++)
        {
            double[,] centres;
            int[] assign;
            int iterations;
            double energy = RunOnce(s, k, random, out centres, out assign, out iterations);
            if (energy < bestEnergy)
            {
                bestEnergy = energy;
                rep.c = centres;
                rep.cidx = assign;
                rep.energy = energy;
                rep.iterationscount = iterations;
            }
        }
        rep.terminationtype = 1;
    }

    private static double RunOnce(clusterizerstate s, int k, Random random, out double[,] centres, out int[] assign, out int iterations)
    {
        int n = s.npoints;
        int d = s.nfeatures;
        centres = SeedCentres(s, k, random);
        assign = new int[n];
        for (int i = 0; i < n; i++)
        {
            assign[i] = -1;
        }

        int limit = s.maxits > 0 ? s.maxits : 10000;
        iterations = 0;
        while (iterations < limit)
        {
            iterations++;

            // Assign each point to its nearest centre.
            bool changed = false;
            for (int i = 0; i < n; i++)
            {
                int nearest = Nearest(s.xy, i, centres, k, d);
                if (nearest != assign[i])
                {
                    assign[i] = nearest;
                    changed = true;
                }
            }
            if (!changed)
            {
                break;
            }

            // Move each centre to the mean of its points.
            double[,] sums = new double[k, d];
            int[] counts = new int[k];
            for (int i = 0; i < n; i++)
            {
                counts[assign[i]]++;
                for (int f = 0; f < d; f++)
                {
                    sums[assign[i], f] += s.xy[i, f];
                }
            }
            for (int j = 0; j < k; j++)
            {
                if (counts[j] > 0)
                {
                    for (int f = 0; f < d; f++)
                    {
                        centres[j, f] = sums[j, f] / counts[j];
                    }
                }
                else
                {
                    // An empty cluster takes over the point farthest from its own centre.
                    int far = Farthest(s.xy, assign, centres, n, d);
                    for (int f = 0; f < d; f++)
                    {
                        centres[j, f] = s.xy[far, f];
                    }
                    assign[far] = j;
                }
            }
        }

        double energy = 0.0;
        for (int i = 0; i < n; i++)
        {
            energy += SquaredDistance(s.xy, i, centres, assign[i], d);
        }
        return energy;
    }

    /// k-means++ seeding: the first centre is a random point, each next one a point picked with
    /// probability proportional to its squared distance from the nearest centre so far.
    private static double[,] SeedCentres(clusterizerstate s, int k, Random random)
    {
        int n = s.npoints;
        int d = s.nfeatures;
        double[,] centres = new double[k, d];
        int first = random.Next(n);
        for (int f = 0; f < d; f++)
        {
            centres[0, f] = s.xy[first, f];
        }
        double[] nearestSq = new double[n];
        for (int j = 1; j < k; j++)
        {
            double total = 0.0;
            for (int i = 0; i < n; i++)
            {
                double best = double.MaxValue;
                for (int c = 0; c < j; c++)
                {
                    best = Math.Min(best, SquaredDistance(s.xy, i, centres, c, d));
                }
                nearestSq[i] = best;
                total += best;
            }
            int pick = 0;
            if (total > 0.0)
            {
                double r = random.NextDouble() * total;
                for (pick = 0; pick < n - 1; pick++)
                {
                    r -= nearestSq[pick];
                    if (r <= 0.0)
                    {
                        break;
                    }
                }
            }
            else
            {
                pick = random.Next(n);
            }
            for (int f = 0; f < d; f++)
            {
                centres[j, f] = s.xy[pick, f];
            }
        }
        return centres;
    }

    private static int Nearest(double[,] xy, int point, double[,] centres, int k, int d)
    {
        int best = 0;
        double bestSq = double.MaxValue;
        for (int j = 0; j < k; j++)
        {
            double sq = SquaredDistance(xy, point, centres, j, d);
            if (sq < bestSq)
            {
                bestSq = sq;
                best = j;
            }
        }
        return best;
    }

    private static int Farthest(double[,] xy, int[] assign, double[,] centres, int n, int d)
    {
        int far = 0;
        double farSq = -1.0;
        for (int i = 0; i < n; i++)
        {
            double sq = SquaredDistance(xy, i, centres, assign[i], d);
            if (sq > farSq)
            {
                farSq = sq;
                far = i;
            }
        }
        return far;
    }

    private static double SquaredDistance(double[,] xy, int point, double[,] centres, int centre, int d)
    {
        double sum = 0.0;
        for (int f = 0; f < d; f++)
        {
            double diff = xy[point, f] - centres[centre, f];
            sum += diff * diff;
        }
        return sum;
    }
}
