/*
 * Serializable record of one course's par, score and average time.
 */
using System;

[Serializable]
public class tourCourseScores
{
    public int tourIndex;
    public int courseIndex;
    public int coursePar;
    public int score;
    public float averageTime;
}
