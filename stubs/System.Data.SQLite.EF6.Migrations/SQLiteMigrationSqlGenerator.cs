// Stand-in for the SQLite migration SQL generator for EF6 (System.Data.SQLite.EF6.Migrations), which
// is not served. It turns EF's migration operations into SQLite statements. SQLite has no schemas
// ("dbo." is dropped), can neither add nor drop constraints on an existing table nor change a
// column: foreign keys of a table created in the same migration go into its CREATE TABLE, the
// other constraint and column changes are left out.
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Data.SQLite.EF6.Migrations
{
    public class SQLiteMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            var operations = migrationOperations.ToList();
            var createdTables = new HashSet<string>(operations.OfType<CreateTableOperation>().Select(o => Name(o.Name)));
            // Foreign keys of new tables are written into their CREATE TABLE.
            var foreignKeys = operations.OfType<AddForeignKeyOperation>()
                .Where(o => createdTables.Contains(Name(o.DependentTable))).ToList();

            var statements = new List<MigrationStatement>();
            foreach (var operation in operations)
            {
                switch (operation)
                {
                    case CreateTableOperation o:
                        statements.Add(Statement(CreateTable(o, foreignKeys.Where(f => Name(f.DependentTable) == Name(o.Name)))));
                        break;
                    case DropTableOperation o:
                        statements.Add(Statement("DROP TABLE " + QuoteTable(o.Name)));
                        break;
                    case RenameTableOperation o:
                        statements.Add(Statement("ALTER TABLE " + QuoteTable(o.Name) + " RENAME TO " + QuoteTable(o.NewName)));
                        break;
                    case AddColumnOperation o:
                        statements.Add(Statement("ALTER TABLE " + QuoteTable(o.Table) + " ADD COLUMN " + Column(o.Column, true)));
                        break;
                    case DropColumnOperation o:
                        statements.Add(Statement("ALTER TABLE " + QuoteTable(o.Table) + " DROP COLUMN " + Quote(o.Name)));
                        break;
                    case RenameColumnOperation o:
                        statements.Add(Statement("ALTER TABLE " + QuoteTable(o.Table) + " RENAME COLUMN " + Quote(o.Name) + " TO " + Quote(o.NewName)));
                        break;
                    case CreateIndexOperation o:
                        statements.Add(Statement("CREATE " + (o.IsUnique ? "UNIQUE " : "") + "INDEX " + Quote(IndexName(o.Table, o.Name)) + " ON " + QuoteTable(o.Table)
                            + " (" + string.Join(", ", o.Columns.Select(Quote)) + ")"));
                        break;
                    case DropIndexOperation o:
                        statements.Add(Statement("DROP INDEX IF EXISTS " + Quote(IndexName(o.Table, o.Name))));
                        break;
                    case HistoryOperation o:
                        statements.AddRange(o.CommandTrees.Select(t => Statement(Modification(t))));
                        break;
                    case SqlOperation o:
                        statements.Add(new MigrationStatement { Sql = o.Sql, SuppressTransaction = o.SuppressTransaction });
                        break;
                    case AddForeignKeyOperation _:
                    case DropForeignKeyOperation _:
                    case AddPrimaryKeyOperation _:
                    case DropPrimaryKeyOperation _:
                    case AlterColumnOperation _:
                    case AlterTableOperation _:
                    case MoveTableOperation _:
                        // Not possible on an existing SQLite table.
                        break;
                    default:
                        throw new NotSupportedException("SQLite migrations do not support " + operation.GetType().Name + ".");
                }
            }
            return statements;
        }

        private string CreateTable(CreateTableOperation operation, IEnumerable<AddForeignKeyOperation> foreignKeys)
        {
            var key = operation.PrimaryKey;
            // A single identity key becomes the row id, numbered by SQLite.
            var identity = key != null && key.Columns.Count == 1
                ? operation.Columns.FirstOrDefault(c => c.IsIdentity && c.Name == key.Columns[0]) : null;

            var parts = operation.Columns.Select(c => c == identity
                ? Quote(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL"
                : Column(c, false)).ToList();
            if (key != null && identity == null)
                parts.Add("CONSTRAINT " + Quote(key.Name) + " PRIMARY KEY (" + string.Join(", ", key.Columns.Select(Quote)) + ")");
            foreach (var fk in foreignKeys)
                parts.Add("CONSTRAINT " + Quote(fk.Name) + " FOREIGN KEY (" + string.Join(", ", fk.DependentColumns.Select(Quote)) + ") REFERENCES "
                    + QuoteTable(fk.PrincipalTable) + " (" + string.Join(", ", fk.PrincipalColumns.Select(Quote)) + ")"
                    + (fk.CascadeDelete ? " ON DELETE CASCADE" : ""));

            return "CREATE TABLE " + QuoteTable(operation.Name) + " (" + string.Join(", ", parts) + ")";
        }

        /// <summary>
        /// An added NOT NULL column needs a default for the rows already there: the type's empty
        /// value unless the model names one.
        /// </summary>
        private string Column(ColumnModel column, bool added)
        {
            var sql = new StringBuilder(Quote(column.Name) + " " + StoreType(column));
            if (column.IsNullable == false)
                sql.Append(" NOT NULL");
            if (column.DefaultValueSql != null)
                sql.Append(" DEFAULT (" + column.DefaultValueSql + ")");
            else if (column.DefaultValue != null)
                sql.Append(" DEFAULT " + Literal(column.DefaultValue));
            else if (added && column.IsNullable == false)
                sql.Append(" DEFAULT " + Literal(column.ClrDefaultValue));
            return sql.ToString();
        }

        private static string StoreType(ColumnModel column)
        {
            if (!string.IsNullOrEmpty(column.StoreType))
                return column.StoreType;
            switch (column.Type)
            {
                case PrimitiveTypeKind.Binary: return "blob";
                case PrimitiveTypeKind.Boolean: return "bit";
                case PrimitiveTypeKind.Byte: return "tinyint";
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return "smallint";
                case PrimitiveTypeKind.Int32: return "int";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Single: return "real";
                case PrimitiveTypeKind.Double: return "float";
                case PrimitiveTypeKind.Decimal:
                    return "decimal(" + (column.Precision ?? 18) + ", " + (column.Scale ?? 2) + ")";
                case PrimitiveTypeKind.DateTime: return "datetime";
                case PrimitiveTypeKind.Guid: return "uniqueidentifier";
                case PrimitiveTypeKind.String:
                    return (column.IsFixedLength == true ? "nchar" : "nvarchar")
                        + (column.MaxLength != null ? "(" + column.MaxLength + ")" : "");
                default: return "text";
            }
        }

        /// <summary>The rows of the migration history table: inserts and deletes.</summary>
        private static string Modification(DbModificationCommandTree tree)
        {
            var table = QuoteTable(Table(tree.Target));
            switch (tree)
            {
                case DbInsertCommandTree insert:
                    var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                    return "INSERT INTO " + table
                        + " (" + string.Join(", ", clauses.Select(c => Expression(c.Property))) + ")"
                        + " VALUES (" + string.Join(", ", clauses.Select(c => Expression(c.Value))) + ")";
                case DbDeleteCommandTree delete:
                    return "DELETE FROM " + table + " WHERE " + Expression(delete.Predicate);
                case DbUpdateCommandTree update:
                    return "UPDATE " + table + " SET "
                        + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Expression(c.Property) + " = " + Expression(c.Value)))
                        + " WHERE " + Expression(update.Predicate);
                default:
                    throw new NotSupportedException(tree.GetType().Name);
            }
        }

        private static string Table(DbExpressionBinding target)
        {
            var set = ((DbScanExpression)target.Expression).Target;
            return set.MetadataProperties.Contains("Table") && set.MetadataProperties["Table"].Value is string table ? table : set.Name;
        }

        private static string Expression(DbExpression expression)
        {
            switch (expression)
            {
                case DbPropertyExpression p: return Quote(p.Property.Name);
                case DbConstantExpression c: return Literal(c.Value);
                case DbNullExpression _: return "NULL";
                case DbAndExpression a: return "(" + Expression(a.Left) + " AND " + Expression(a.Right) + ")";
                case DbOrExpression o: return "(" + Expression(o.Left) + " OR " + Expression(o.Right) + ")";
                case DbComparisonExpression c when c.ExpressionKind == DbExpressionKind.Equals:
                    return Expression(c.Left) + " = " + Expression(c.Right);
                default:
                    throw new NotSupportedException(expression.ExpressionKind.ToString());
            }
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null: return "NULL";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "1" : "0";
                case byte[] bytes: return "X'" + string.Concat(bytes.Select(x => x.ToString("X2"))) + "'";
                case Guid g: return Literal(g.ToByteArray());
                case DateTime d: return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
                case TimeSpan t: return "'" + t.ToString("c", CultureInfo.InvariantCulture) + "'";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return Literal(value.ToString());
            }
        }

        /// <summary>Index names are per database in SQLite, so the table's name goes in front.</summary>
        private static string IndexName(string table, string index) => Name(table) + "_" + index;

        /// <summary>"dbo.Riders" is "Riders": SQLite has no schemas.</summary>
        private static string Name(string name)
        {
            int dot = name.IndexOf('.');
            return dot < 0 ? name : name.Substring(dot + 1);
        }

        private static string QuoteTable(string name) => Quote(Name(name));

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private static MigrationStatement Statement(string sql) => new MigrationStatement { Sql = sql };
    }
}
