using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;

namespace Licensing
{
    internal sealed partial class DataRecord
    {
        public string BuildReport()
        {
            StringBuilder report = default;
            int i = default;
            Exception error = default;
            try
            {
                report = new StringBuilder();
                for ( i = ConstantTable.GetInt( 26159 ); i <= ConstantTable.GetInt( 26171 ); i *= ConstantTable.GetInt( 26167 ) )
                {
                    if ( ( i & ( int ) Status ) != 0 )
                    {
                        if ( report.Length > ConstantTable.GetInt( 26163 ) )
                        {
                            StringBuilder separatorResult = report.Append( StringTable.ReadString( 114075 ) );
                        }
                        StringBuilder flagResult = report.Append( i.ToString() );
                        StringBuilder labelResult = report.Append( StringTable.ReadString( 114080 ) );
                        error = GetStatusException( ( RecordStatus ) i );
                        if ( error != null )
                        {
                            report.Append( error.Message );
                        }
                        else
                        {
                            StringBuilder defaultResult = report.Append( StringTable.ReadString( 114085 ) );
                        }
                    }
                }
                return report.ToString();
            }
            catch ( Exception ex )
            {
                ExceptionReporter.Report( ex, this, report, ( object ) i, error );
                throw;
            }
        }
    }

    sealed class StringTable
    {
        #region Fields

        internal static readonly byte[] StringData;

        #endregion

        #region Methods

        static StringTable()
        {
            if ( StringData == null )
            {
                string s = "cmFkLlJlcGx5QXNzaXN0YW50LkNvcmUk";
                byte[] bytes = Convert.FromBase64String( s );
                s = Encoding.UTF8.GetString( bytes, 0, bytes.Length );
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream( s );

                StringData = PayloadDecoder.DecodePayloadFallback( 97L, stream );
            }
        }

        internal static string ReadString( int offset )
        {
            int length = 0;
            if ( ( StringData[ offset ] & 128 ) == 0 )
            {
                length = StringData[ offset ];
                offset++;
            }
            else if ( ( StringData[ offset ] & 64 ) == 0 )
            {
                length = ( StringData[ offset ] & ~128 ) << 8;
                length |= StringData[ offset + 1 ];
                offset += 2;
            }
            else
            {
                length = ( StringData[ offset ] & ~192 ) << 24;
                length |= StringData[ offset + 1 ] << 16;
                length |= StringData[ offset + 2 ] << 8;
                length |= StringData[ offset + 3 ];
                offset += 4;
            }

            if ( length < 1 )
            {
                return string.Empty;
            }

            string value = Encoding.Unicode.GetString( StringData, offset, length );
            return string.Intern( value );
        }

        #endregion
    }
}
