/*
 * Translates a numeric reply-type code into the record's QuestionState, changing the record in
 * place.
 */
using System;

namespace DaldaNex
{
    public class BussinessState2QuestionStateConverter
    {
        /// <summary>
        /// Codes 0, 1 and 2 set QuestionState to 1, code 3 sets 2 and code 4 sets 3. Any other
        /// value, such as 5, leaves the record untouched.
        /// </summary>
        public static void Convert(MessageCenterRecord record, int state)
        {
            /*
             业务状态：10终办；8暂缓解决；1超时反馈；2未撤回反馈：5已答复；7稽查申诉处理；9购买详情；11客评不满意；18重新关注；12客评取消；13客评满意；14工单转单；
             * 3已撤回反馈:10（原状态为6才允许撤销反馈） 

 
回复类型：
0: 已反馈
1: 已超时
2: 未撤回
3: 已撤回
4: 已终办
5: 已回复
6: 重新解决中（客评不满意触发）
7: 已转单

             
             */
            if (state == 0 || state == 1 || state == 2)
            {
                record.QuestionState = 1;
            }
            else if (state == 3)
            {
                record.QuestionState = 2;
            }
            else if (state == 4)
            {
                record.QuestionState = 3;
            }
        }
    }
}
