using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;

namespace SELMELIN.Data.Services
{
    /// <summary>Scorecard values sent by other systems: staged under an import token, or upserted as one batch.</summary>
    public class ScorecardDataImportService : ServiceBase
    {
        private const string Rows = " from unnest(@token, @kpi_code, @store_code, @period, @value) as v(token, kpi_code, store_code, period, value)";

        public ScorecardDataImportService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Opens a staged import of the company: a new token, with its time.</summary>
        public ScorecardImportedValuesPreImportStageFirstAnswer TokenInitiation(int company_id)
        {
            return Query<ScorecardImportedValuesPreImportStageFirstAnswer>(
                "insert into scorecard_import_token (company_id) values (@company_id) returning token, created as time", new { company_id })[0];
        }

        /// <summary>Stages the values under their tokens; true when the batch is not empty.</summary>
        public bool InsertionToIntermediate(ScorecardWebApiImportedValues[] values, int company_id)
        {
            return values.Length > 0 && Execute("insert into scorecard_import_stage (token, company_id, kpi_code, store_code, period, value) " +
                "select v.token, @company_id, v.kpi_code, v.store_code, v.period, v.value" + Rows, Columns(values, company_id)) == values.Length;
        }

        /// <summary>Sets the staged rows to the values given; true when every value found its staged row.</summary>
        public bool UpdateIntermediate(ScorecardWebApiImportedValues[] values, int company_id)
        {
            return values.Length > 0 && Execute("update scorecard_import_stage s set value = v.value" + Rows +
                " where s.token = v.token and s.company_id = @company_id and s.kpi_code = v.kpi_code and s.store_code = v.store_code and s.period = v.period",
                Columns(values, company_id)) == values.Length;
        }

        /// <summary>Upserts the values into the company's scorecard values and counts the new and the replaced ones.</summary>
        public ScorecardBatchImportResult ImportBatch_ApiImport(ScorecardWebApiImportedValues[] values, int company_id)
        {
            if (values.Length == 0)
                return new ScorecardBatchImportResult { success = false, message = "Nothing to import" };
            var inserted = Query<bool>("insert into scorecard_value (company_id, kpi_code, store_code, period, value) " +
                "select @company_id, v.kpi_code, v.store_code, v.period, v.value" + Rows +
                " on conflict (company_id, kpi_code, store_code, period) do update set value = excluded.value returning xmax = 0",
                Columns(values, company_id));
            var result = new ScorecardBatchImportResult { success = true, inserted = inserted.Count(x => x) };
            result.updated = inserted.Count - result.inserted;
            result.message = "Imported " + inserted.Count + " values";
            return result;
        }

        private static object Columns(ScorecardWebApiImportedValues[] values, int company_id)
        {
            return new
            {
                company_id,
                token = values.Select(x => x.token).ToArray(),
                kpi_code = values.Select(x => x.kpi_code).ToArray(),
                store_code = values.Select(x => x.store_code).ToArray(),
                period = values.Select(x => x.period).ToArray(),
                value = values.Select(x => x.value).ToArray()
            };
        }
    }
}
