// Stand-in for the Entity Framework provider services of SQL Server Compact (System.Data.Entity's
// DbProviderServices for the invariant name System.Data.SqlServerCe.3.5): the provider manifest of the
// store types that 071's ClientModel.ssdl uses, and the SQL of the command trees that the client model
// sends (a filtered query, with its count or its first rows, and an insert), run by SqlCeCommand.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Gives Entity Framework a manifest read from the fixed XML and turns command trees into SQL
    /// text for SqlCeCommand, each relational step a SELECT over the one below, with constants as
    /// numbered parameters. Only filters, row projections, keyless group-bys, limits, equality and
    /// inserts that return nothing get SQL; any other tree throws NotSupportedException, unlike the
    /// library's provider.
    /// </summary>
    internal sealed class SqlCeProviderServices : DbProviderServices
    {
        public static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        private const string ManifestXml =
            "<ProviderManifest Namespace=\"SqlServerCe\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>" +
            "<Type Name=\"nvarchar\" PrimitiveTypeKind=\"String\"><FacetDescriptions><MaxLength Minimum=\"1\" Maximum=\"4000\" DefaultValue=\"4000\" Constant=\"false\" />" +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" /><FixedLength DefaultValue=\"false\" Constant=\"true\" /></FacetDescriptions></Type>" +
            "<Type Name=\"uniqueidentifier\" PrimitiveTypeKind=\"Guid\" /><Type Name=\"int\" PrimitiveTypeKind=\"Int32\" />" +
            "<Type Name=\"bigint\" PrimitiveTypeKind=\"Int64\" /><Type Name=\"tinyint\" PrimitiveTypeKind=\"Byte\" />" +
            "<Type Name=\"bit\" PrimitiveTypeKind=\"Boolean\" /><Type Name=\"float\" PrimitiveTypeKind=\"Double\" />" +
            "<Type Name=\"real\" PrimitiveTypeKind=\"Single\" /><Type Name=\"datetime\" PrimitiveTypeKind=\"DateTime\">" +
            "<FacetDescriptions><Precision DefaultValue=\"3\" Constant=\"true\" /></FacetDescriptions></Type>" +
            "<Type Name=\"image\" PrimitiveTypeKind=\"Binary\"><FacetDescriptions><MaxLength DefaultValue=\"1073741823\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" /></FacetDescriptions></Type>" +
            "<Type Name=\"rowversion\" PrimitiveTypeKind=\"Binary\"><FacetDescriptions><MaxLength DefaultValue=\"8\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"true\" Constant=\"true\" /></FacetDescriptions></Type></Types></ProviderManifest>";

        private static DbProviderManifest manifest;

        protected override string GetDbProviderManifestToken(DbConnection connection) { return "3.5"; }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return manifest ?? (manifest = new Manifest());
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var sql = new Sql();
            string text;
            if (commandTree is DbQueryCommandTree query)
            {
                text = sql.Query(query.Query);
                foreach (KeyValuePair<string, TypeUsage> parameter in query.Parameters)
                    sql.Parameters.Add(new KeyValuePair<string, object>(parameter.Key, DBNull.Value));
            }
            else if (commandTree is DbInsertCommandTree insert && insert.Returning == null)
            {
                var columns = insert.SetClauses.Cast<DbSetClause>().ToList();
                text = "INSERT INTO [" + ((DbScanExpression)insert.Target.Expression).Target.Name + "] (" +
                       string.Join(", ", columns.Select(c => "[" + ((DbPropertyExpression)c.Property).Property.Name + "]")) + ") VALUES (" +
                       string.Join(", ", columns.Select(c => sql.Scalar(c.Value))) + ")";
            }
            else
                throw new NotSupportedException("SQL Server Compact stand-in: no SQL for this command tree. " + commandTree);
            return new Definition(text, sql.Parameters);
        }

        /// <summary>Makes a new command with the SQL and its parameters each time Entity Framework runs it.</summary>
        private sealed class Definition : DbCommandDefinition
        {
            private readonly string text;
            private readonly List<KeyValuePair<string, object>> parameters;

            public Definition(string text, List<KeyValuePair<string, object>> parameters)
            {
                this.text = text;
                this.parameters = parameters;
            }

            public override DbCommand CreateCommand()
            {
                var command = new SqlCeCommand(text);
                foreach (KeyValuePair<string, object> parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                return command;
            }
        }

        /// <summary>The SQL of the expressions in the called trees; each relational step is a SELECT over the one before.</summary>
        private sealed class Sql
        {
            public readonly List<KeyValuePair<string, object>> Parameters = new List<KeyValuePair<string, object>>();

            public string Query(DbExpression e)
            {
                switch (e.ExpressionKind)
                {
                    case DbExpressionKind.Filter:
                        var filter = (DbFilterExpression)e;
                        return "SELECT * FROM " + From(filter.Input.Expression, filter.Input.VariableName) + " WHERE " + Scalar(filter.Predicate);
                    case DbExpressionKind.Project:
                        var project = (DbProjectExpression)e;
                        var row = project.Projection as DbNewInstanceExpression;
                        if (row == null)
                            break;
                        return "SELECT " + Columns(row.ResultType, row.Arguments.Select(Scalar)) + " FROM " + From(project.Input.Expression, project.Input.VariableName);
                    case DbExpressionKind.GroupBy:
                        var group = (DbGroupByExpression)e;
                        if (group.Keys.Count > 0)
                            break;
                        return "SELECT " + Columns(((CollectionType)group.ResultType.EdmType).TypeUsage, group.Aggregates.Select(Aggregate)) +
                               " FROM " + From(group.Input.Expression, group.Input.VariableName);
                    case DbExpressionKind.Limit:
                        var limit = (DbLimitExpression)e;
                        return "SELECT * FROM (" + Query(limit.Argument) + ") LIMIT " + Scalar(limit.Limit);
                }
                throw new NotSupportedException("SQL Server Compact stand-in: no SQL for " + e.ExpressionKind);
            }

            public string Scalar(DbExpression e)
            {
                switch (e.ExpressionKind)
                {
                    case DbExpressionKind.Property:
                        var property = (DbPropertyExpression)e;
                        return "[" + ((DbVariableReferenceExpression)property.Instance).VariableName + "].[" + property.Property.Name + "]";
                    case DbExpressionKind.ParameterReference:
                        return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                    case DbExpressionKind.Constant:
                        // Numbered by how many parameters came before: in a filter comparing two
                        // constants, the left becomes @0 and the right @1.
                        string name = "@" + Parameters.Count;
                        Parameters.Add(new KeyValuePair<string, object>(name, ((DbConstantExpression)e).Value));
                        return name;
                    case DbExpressionKind.Null:
                        return "NULL";
                    case DbExpressionKind.Equals:
                        var equals = (DbComparisonExpression)e;
                        return "(" + Scalar(equals.Left) + " = " + Scalar(equals.Right) + ")";
                }
                throw new NotSupportedException("SQL Server Compact stand-in: no SQL for " + e.ExpressionKind);
            }

            /// <summary>An aggregate such as Count: the function of the same name in SQL.</summary>
            private string Aggregate(DbAggregate aggregate)
            {
                return ((DbFunctionAggregate)aggregate).Function.Name.ToUpperInvariant() + "(" + Scalar(aggregate.Arguments[0]) + ")";
            }

            private string From(DbExpression input, string alias)
            {
                string source = input.ExpressionKind == DbExpressionKind.Scan ? "[" + ((DbScanExpression)input).Target.Name + "]" : "(" + Query(input) + ")";
                return source + " AS [" + alias + "]";
            }

            private static string Columns(TypeUsage rowType, IEnumerable<string> values)
            {
                return string.Join(", ", ((RowType)rowType.EdmType).Properties.Zip(values, (column, value) => value + " AS [" + column.Name + "]"));
            }
        }

        /// <summary>The store types of ClientModel.ssdl and their Entity Framework types.</summary>
        private sealed class Manifest : DbXmlEnabledProviderManifest
        {
            public Manifest() : base(XmlReader.Create(new StringReader(ManifestXml))) { }

            public override TypeUsage GetEdmType(TypeUsage storeType)
            {
                // Store facets are dropped, so an nvarchar with MaxLength 50 maps to a String with
                // default facets, where the library keeps them.
                return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
            }

            public override TypeUsage GetStoreType(TypeUsage edmType)
            {
                PrimitiveTypeKind kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
                // The first store type of the kind in manifest order wins, so Binary always gives
                // image, never rowversion, and String gives nvarchar.
                return TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == kind));
            }

            protected override XmlReader GetDbInformation(string informationType)
            {
                // Throws for every information type, where the library's manifest returns its
                // store schema definition and mapping.
                throw new NotSupportedException("SQL Server Compact stand-in: no " + informationType);
            }
        }
    }
}
