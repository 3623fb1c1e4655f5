/*
 * Reads signed license records from the LicenseKeys table and turns them into license entries with
 * expiry dates. Decrypt fetches the rows and checks each row's RSA signature over its LicenseText
 * with VerifySignedHash. It then splits the verified text into lines and hands them to
 * GenerateLicenseList twice: once into the manager's own lists, which gather all rows, and once
 * into a LicenseModel for that row. Afterwards it derives a per-row message and code from the
 * third line, and an overall expiry and message on the manager. The instance DoesLicenseExist and
 * DoesAllLicensesExist read those lists afterwards.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ELDANOR.Data.Models.LicenseManager;
using ELDANOR.Licenses;

#nullable enable
namespace ELDANOR.Data.Controllers
{
    /// <summary>
    /// Holds the result for one LicenseKeys row. ExceptionCode stays at its default unless Decrypt
    /// marks the row as expired or expiring soon, and ExpirationDate stays null for a row that
    /// never expires.
    /// </summary>
    public class LicenseModel
    {
        public int ID { get; set; }
        public string LicenseInfoStr { get; set; } = "";
        public ELDANORExceptionCode ExceptionCode { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int CustomerID { get; set; }
        public string CompanyName { get; set; } = "";
        public List<License> Licenses { get; set; } = new List<License>();
        public List<LicenseTypes> LicenseTypes { get; set; } = new List<LicenseTypes>();
    }

    public class LicenseManager
    {
        public DateTime? ExpirationDate { get; set; }
        public string LicenseInfoStr { get; set; } = "";
        public int CustomerID { get; set; }
        public List<License> Licenses { get; set; } = new List<License>();
        public List<LicenseTypes> LicenseTypesList { get; set; } = new List<LicenseTypes>();
        public List<LicenseModel> LicenseModels { get; set; } = new List<LicenseModel>();
        public ELDANORExceptionCode ExceptionCode { get; set; }

        /// <summary>
        /// The signature is base64 text, so a malformed value throws FormatException. The text is
        /// verified as UTF-8 bytes hashed with SHA-512, and version 2 loads publicKeyXMLV2 as the
        /// public key first.
        /// </summary>
        private static bool VerifySignedHash(string OriginalText, string SignedData, int Version)
        {
            var dataBase64 = Convert.FromBase64String(SignedData);
            var databytes = Encoding.UTF8.GetBytes(OriginalText);

            var rsaProvider = new RSACryptoServiceProvider();
            if (Version == 2) rsaProvider.FromXmlString(publicKeyXMLV2);

            return rsaProvider.VerifyData(databytes, SHA512.Create(), dataBase64);
        }

        /// <summary>
        /// Overwrites the stored fields of the row whose LicenseKey matches; an unknown key updates
        /// nothing without error. LastUpdated is the local time, with its offset, at the moment of
        /// the call.
        /// </summary>
        public static async Task UpdateDBLicenseKey(SqlConnection LocalSQLDBConnection, CustomerLicense License)
        {
            SqlCommand command = new(@"
Update LicenseKeys Set 
CustomerID = @CustomerID
, CompanyName = @CompanyName
, License = @License
, LicenseText = @LicenseText
, ExpirationDate = @ExpirationDate
, LastUpdated = @LastUpdated
, Version = @Version
Where
LicenseKey = @LicenseKey
", LocalSQLDBConnection);

            command.Parameters.AddWithValue("LicenseKey", License.LicenseKey);
            command.Parameters.AddWithValue("CustomerID", License.CustomerID);
            command.Parameters.AddWithValue("CompanyName", License.CompanyName);
            command.Parameters.AddWithValue("License", License.license);
            command.Parameters.AddWithValue("LicenseText", License.LicenseText);
            // A null parameter value is treated as not supplied, so a missing expiry is written as
            // DBNull instead.
            if (License.ExpirationDate == null)
            {
                command.Parameters.AddWithValue("ExpirationDate", DBNull.Value);
            }
            else
            {
                command.Parameters.AddWithValue("ExpirationDate", License.ExpirationDate);
            }

            command.Parameters.AddWithValue("LastUpdated", DateTimeOffset.Now);
            command.Parameters.AddWithValue("Version", License.Version);
            await command.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Each line is expected as a type number and a date separated by '¤', e.g. '5¤01-02-2030'.
        /// Lines without that separator, and lines whose first field is not an integer, are
        /// skipped. An empty date means no expiry and becomes DateTime.MaxValue; any other date
        /// must match dd-MM-yyyy or ParseExact throws.
        /// </summary>
        private static void GenerateLicenseList(List<string> DeCryptedKey, List<License> Licenses, List<LicenseTypes> LicenseTypesList)
        {
            foreach (var item in DeCryptedKey)
            {
                License NewLicense;
                var text = item.Split('¤');

                if (text.Length == 1) continue;

                NewLicense = new License();
                try
                {
                    if (int.TryParse(text[0], out int x)) NewLicense.LicenseType = (LicenseTypes)x;
                    else continue;
                }
                catch (ELDANORException)
                {
                    continue;
                }

                if (string.IsNullOrWhiteSpace(text[1]))
                {
                    NewLicense.ExpiresOn = DateTime.MaxValue;
                }
                else
                {
                    NewLicense.ExpiresOn = DateTime.ParseExact(text[1], "dd-MM-yyyy", null);
                }

                // A type seen before is not added again. The stored entry keeps the later of the
                // two dates, and NewLicense takes that same date so the check below uses the
                // merged expiry; 01-01-2029 followed by 01-01-2031 leaves one entry expiring in
                // 2031.
                var DuplicatedLicense = Licenses.FirstOrDefault(x => x.LicenseType == NewLicense.LicenseType);

                if (DuplicatedLicense != null)
                {
                    if (NewLicense.ExpiresOn > DuplicatedLicense.ExpiresOn)
                    {
                        DuplicatedLicense.ExpiresOn = NewLicense.ExpiresOn;
                    }
                    else
                    {
                        NewLicense.ExpiresOn = DuplicatedLicense.ExpiresOn;
                    }
                }
                else
                {
                    Licenses.Add(NewLicense);
                }

                // Only types still valid today reach the type list, each at most once, while
                // Licenses also keeps expired entries.
                if (NewLicense.ExpiresOn >= DateTime.Today.Date 
                    && !LicenseTypesList.Contains(NewLicense.LicenseType))
                {
                    LicenseTypesList.Add(NewLicense.LicenseType);
                }
            }
            
        }

        /// <summary>
        /// Returns the entry for the type whether or not it has expired, or null when the list has
        /// none.
        /// </summary>
        public static License? GetLicense(List<License> licenseList, LicenseTypes licenseType)
        {
            return licenseList.FirstOrDefault(x => x.LicenseType == licenseType);
        }

        public bool DoesLicenseExist(LicenseTypes licenseType)
        {
            return LicenseTypesList.Contains(licenseType);
        }
        /// <summary>
        /// Checks expiry against today at the time of the call, so a license that was valid when
        /// parsed can report false later.
        /// </summary>
        public static bool DoesLicenseExist(LicenseModel LicenseModel, LicenseTypes licenseType)
        {
            return LicenseModel.Licenses.FirstOrDefault(
                x => x.LicenseType == licenseType && x.ExpiresOn >= DateTime.Now.Date
                ) != null;
        }

        /// <summary>
        /// True when at least one requested type is in the list: holding {A} and asking for {A, B}
        /// gives true, and an empty request gives false.
        /// </summary>
        public bool DoesAllLicensesExist(List<LicenseTypes> licenseTypes)
        {
            var result = LicenseTypesList.Intersect(licenseTypes).ToList();
            return result.Count > 0;
        }
        public static bool DoesAllLicensesExist(LicenseModel LicenseModel, List<LicenseTypes> licenseTypes)
        {
            var result = LicenseModel.LicenseTypes.Intersect(licenseTypes).ToList();
            return result.Count > 0;
        }

        private static readonly string publicKeyXMLV2 = "<RSAKeyValue><Modulus>UeCdnT/xt4KDKjk6YrMDq2AZsmiiztJXnVoGri0usxVt/SOuHo0W1GSOa4JTLzvjDWFxDXyEbqdsGYge+FnAa3rAkSf3E80WdBqELXR6tT4ycWjV6kvxWLSJF3z4QCGFxnDUH8PhFqehX7EgSHgUaIPNqH2eTP150ZiM91nFf2Eu7VqEA5hUmGaTmsZHl53Flm0Do36Rgy6e0Wwta3R/zOhHeUCvukxgUUX5mVY3pyMURAJJLlRt+/4J50iBlelqmAovdiCY8c5Mg55IaR4H1Nqm5WXLpUpxTBBmtWEanzf+fCYiBCK1oiMC6Q+tpNwwzTNkRB9N7TnZONzoSsN1Gk4N344kyxowOV0fg9c+leK97jxQjKa4nXZWwKTwP2I1Zqi5Ow5B5lXunk5j6zxjkASppcqL5W0c8kTGPnKJc3Ij+TBTIvm2IlE7HLahe/uVQS9SCWb9fWCNYVrlL2o1JyCosXE8M10r29XrDYo6A+kgS4JjjRlwZWUddBxsVhTJifXUAI5714SpXHa2iKRYkWP1h0eRT2TejfvPqIX+lzOlG7X7bIWudlXeZIIfjiQ4eQPCHaFPVbkOatUHhR+CkPAbmFGDkgere3Yb6d1qGhSUxScaAOKF+tX7Wh8xxQgnvo5oU2nknRnW+xDi4okea99geh10tCRDjky/6yMnOyU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Loads every row with a stored signature, or only the row with this ID when LicenseKeyID
        /// is non-zero. The int is written into the SQL text as its digits.
        /// </summary>
        public async Task<string> Decrypt(SqlConnection LocalSQLDBConnection, int LicenseKeyID = 0)
        {
            SqlCommand command =
                new(@"
Select *
From LicenseKeys
Where
License Is Not Null
" + (LicenseKeyID != 0 ? $"And ID = {LicenseKeyID}" : "") + @"
", LocalSQLDBConnection);

            DataSet TempDataset = new();

            SqlDataAdapter adapter = new();
            adapter.SelectCommand = command;
            // Fill runs on a thread-pool thread; a DataAdapter opens a closed connection itself
            // for the fill and closes it again.
            await Task.Run(() =>{ return adapter.Fill(TempDataset); });


            DataTable tempDataTable = TempDataset.Tables[0];
            // No matching row sets the message and throws before any list is cleared, so results
            // from an earlier call stay in place.
            if (tempDataTable.Rows.Count == 0)
            {
                LicenseInfoStr = "License not found in database";
                throw new ELDANORException(LicenseInfoStr, ELDANORExceptionCode.LicenseNotFoundException);
            }
            Licenses.Clear();
            LicenseModels.Clear();
            foreach (DataRow item in tempDataTable.Rows)
            {
                var currentLicenseModel = new LicenseModel
                {
                    ID = (int)item["ID"],
                    CustomerID = (int)item["CustomerID"],
                    CompanyName = (item["CompanyName"] == DBNull.Value) ? "" : item["CompanyName"].ToString()
                };
                List<string> CurrentDecrypedKey = new();
                // CustomerID is overwritten on each row, so after the loop it holds the last row's
                // customer.
                CustomerID = currentLicenseModel.CustomerID;

                string LicenseText = item["LicenseText"].ToString();
                string LicenseSign = item["License"].ToString();
                // A row that fails verification throws and ends the whole call; models added for
                // earlier rows remain in LicenseModels.
                if (VerifySignedHash(LicenseText, LicenseSign, (int)item["Version"]))
                {
                    // Lines are split on the platform's newline, so the signed text must use that
                    // line ending to yield separate lines.
                    CurrentDecrypedKey = LicenseText.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();
                }
                else
                {
                    throw new Exception("Failed to verify license key");
                }


                GenerateLicenseList(CurrentDecrypedKey, Licenses, LicenseTypesList);
                GenerateLicenseList(CurrentDecrypedKey, currentLicenseModel.Licenses, currentLicenseModel.LicenseTypes);

                // The third line carries the row's overall expiry as day-month-year separated by
                // '-', with spaces trimmed, so '31 - 12 - 2030' gives 31 December 2030. The text
                // needs at least three lines or this index throws.
                if (!string.IsNullOrWhiteSpace(CurrentDecrypedKey[2]))
                {
                    var mexpdate = CurrentDecrypedKey[2].Split('-');
                    currentLicenseModel.ExpirationDate = new DateTime(Convert.ToInt32(mexpdate[2].Trim(' ')), Convert.ToInt32(mexpdate[1].Trim(' ')), Convert.ToInt32(mexpdate[0].Trim(' ')));
                    // Days truncates toward zero. On the expiry day itself, midnight minus the
                    // current time (say -10 hours) gives 0, so the row counts as expiring. It
                    // turns expired the next day, where -34 hours gives -1.
                    TimeSpan Diff = Convert.ToDateTime(currentLicenseModel.ExpirationDate) - DateTime.Now;
                    int remainingDays = Diff.Days;
                    if (remainingDays < 0)
                    {
                        currentLicenseModel.LicenseInfoStr += currentLicenseModel.CompanyName + " not valid after: " + Convert.ToDateTime(currentLicenseModel.ExpirationDate).ToShortDateString();
                        currentLicenseModel.ExceptionCode = ELDANORExceptionCode.LicenseKeyExceptionKeyIsExpired;
                    }
                    else
                    {
                        currentLicenseModel.LicenseInfoStr = currentLicenseModel.CompanyName + " will expire: " + Convert.ToDateTime(currentLicenseModel.ExpirationDate).ToShortDateString();
                        // From 0 to 29 remaining days the row is marked as expiring soon; 30 or
                        // more leaves its code unchanged.
                        if (remainingDays >= 0 && remainingDays < 30)
                        {
                            currentLicenseModel.ExceptionCode = ELDANORExceptionCode.LicenseKeyExceptionKeyWillExpire;
                        }
                    }
                }
                else
                {
                    currentLicenseModel.LicenseInfoStr += currentLicenseModel.CompanyName + " never expires";
                }
                LicenseModels.Add(currentLicenseModel);
            }

            // When no row has Ok or the expiring-soon code, the manager is marked expired and its
            // message joins every row's message with CRLF.
            if (LicenseModels.FirstOrDefault(x => x.ExceptionCode == ELDANORExceptionCode.Ok || x.ExceptionCode == ELDANORExceptionCode.LicenseKeyExceptionKeyWillExpire) == null)
            {
                ExceptionCode = ELDANORExceptionCode.LicenseKeyExceptionKeyIsExpired;
                LicenseInfoStr = string.Join("\r\n", LicenseModels.Select(x => x.LicenseInfoStr));
            }
            else
            {
                // The loop keeps the latest date seen, expired rows included. A row without a date
                // sets MaxValue only while the value is still MinValue, that is, when it comes
                // first. Dates 2028 then 2030 give 2030, 2030 then 2028 also give 2030, and a
                // dateless first row gives MaxValue, which later dates cannot lower.
                DateTime LowestExpDate = DateTime.MinValue;
                foreach (var item in LicenseModels)
                {
                    if (LowestExpDate <= (item.ExpirationDate ?? DateTime.MinValue))
                    {
                        LowestExpDate = (item.ExpirationDate == null) ? DateTime.MaxValue : Convert.ToDateTime(item.ExpirationDate);
                    }
                }
                // MaxValue stands for no expiry and is reported as a null ExpirationDate.
                if (LowestExpDate == DateTime.MaxValue)
                {
                    ExpirationDate = null;
                }
                else
                {
                    ExpirationDate = LowestExpDate;
                }
                LicenseInfoStr = ExpirationDate == null ? "License never expires" : ("License will expire: " + Convert.ToDateTime(ExpirationDate).ToShortDateString());
            }

            return LicenseInfoStr ?? "";
        }
    }
}
