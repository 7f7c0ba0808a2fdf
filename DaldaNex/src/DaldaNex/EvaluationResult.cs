/*
 * Response of the second evaluation lookup: LoadSecondEvaluation treats status 0 as success, and
 * COlist holds the cause options, empty by default.
 */
using DaldaNex.Helper;
using DaldaNex.Helper;
using System.Collections.Generic;
using System.Windows;

namespace DaldaNex
{
    public class EvaluationResult {
        public EvaluationResult() {
            status = 0;
            desc = "";
        }
        public int status { get; set; }
        public string desc { get; set; }
        public List<CauseOption> COlist = new List<CauseOption>();//二次评价评分选项配置
    }
}
