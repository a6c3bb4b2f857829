using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs.SpifNew;
using SELMELIN.POCOs.SPIFNew;

namespace SELMELIN.Data.Services
{
    /// <summary>SPIF amounts sent by other systems: staged under an import token, or upserted as one batch.</summary>
    public class SPIFService : ServiceBase
    {
        private const string Rows = " from unnest(@token, @spif_code, @employee_code, @period, @amount) as v(token, spif_code, employee_code, period, amount)";

        public SPIFService(string connString, string provider, ApplicationDbContext context)
            : base(connString, provider)
        {
        }

        /// <summary>Opens a staged import: a new token, with its time.</summary>
        public ImportSpifValuePreStageResponse TokenInitiation()
        {
            return Query<ImportSpifValuePreStageResponse>("insert into spif_import_token default values returning token, created as time")[0];
        }

        /// <summary>Stages the amounts under their tokens; true when the batch is not empty.</summary>
        public bool InsertionToIntermediate(List<SPIFImportStage> values, int company_id)
        {
            return values.Count > 0 && Execute("insert into spif_import_stage (token, company_id, spif_code, employee_code, period, amount) " +
                "select v.token, @company_id, v.spif_code, v.employee_code, v.period, v.amount" + Rows, Columns(values, company_id)) == values.Count;
        }

        /// <summary>Sets the staged rows to the amounts given; true when every amount found its staged row.</summary>
        public bool UpdateIntermediate(List<SPIFImportStage> values, int company_id)
        {
            return values.Count > 0 && Execute("update spif_import_stage s set amount = v.amount" + Rows +
                " where s.token = v.token and s.company_id = @company_id and s.spif_code = v.spif_code and s.employee_code = v.employee_code and s.period = v.period",
                Columns(values, company_id)) == values.Count;
        }

        /// <summary>Upserts the amounts into the company's SPIF values; true when the batch is not empty.</summary>
        public bool ImportBatch_ApiImport(List<SPIFImportStage> values, int company_id)
        {
            return values.Count > 0 && Execute("insert into spif_value (company_id, spif_code, employee_code, period, amount) " +
                "select @company_id, v.spif_code, v.employee_code, v.period, v.amount" + Rows +
                " on conflict (company_id, spif_code, employee_code, period) do update set amount = excluded.amount", Columns(values, company_id)) == values.Count;
        }

        private static object Columns(List<SPIFImportStage> values, int company_id)
        {
            return new
            {
                company_id,
                token = values.Select(x => x.token).ToArray(),
                spif_code = values.Select(x => x.spif_code).ToArray(),
                employee_code = values.Select(x => x.employee_code).ToArray(),
                period = values.Select(x => x.period).ToArray(),
                amount = values.Select(x => x.amount).ToArray()
            };
        }
    }
}
