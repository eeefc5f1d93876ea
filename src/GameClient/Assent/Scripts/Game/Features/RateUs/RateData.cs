/*
 * Holds the rate prompt configuration: a list of conditions, each mapping criterion names to
 * integer thresholds.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RateData : DataFile
{
	public List<RateCondition> Conditions = new List<RateCondition>();

}

[Serializable]
public class RateCondition
{
    public Dictionary<string,int> Criteria = new Dictionary<string, int>();
}
