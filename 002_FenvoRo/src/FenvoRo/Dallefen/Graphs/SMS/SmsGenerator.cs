/*
 * Fetches the SMS messages for one login in a date range and returns them oldest first. The end
 * date is widened to the end of its day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.SMS
{
  public class SmsGenerator
  {

    public static List<SmsMessage> GenerateSms(string login, DateTime startDate, DateTime endDate)
    {
      var sql = FenvoRo.My.Resources.Resources.StudentSms;
      var parameters = new List<SqlParameter>()
        {
          new SqlParameter("login", login),
          new SqlParameter("startDate", startDate),
          new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
        };
      var ds = SqlUtils.ReadSqlDataset(sql, parameters);
      // Sorting happens in memory on Received, so the result order does not depend on the SQL
      // text.
      return ds.Tables[0].Rows.Cast<DataRow>().Select(row => RowToSmsMessage(row)).OrderBy(sms => sms.Received).ToList();
    }


    private static SmsMessage RowToSmsMessage(DataRow row)
    {
      return new SmsMessage()
      {
        Message = Convert.ToString(row["Message"]),
        Received = Convert.ToDateTime(row["receivetimestamp"]),
      };
    }

  }
}
