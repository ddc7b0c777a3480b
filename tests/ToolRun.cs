using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zentevik.GALNENIA.SpeechExec.Dictation.Licensing.DongleLicensing;
using Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace SmartKeyLicenseTool.Tests
{
    /// <summary>
    /// Runs the tool's Main in this process and answers the boxes and the window that it opens.
    /// </summary>
    public abstract class ToolRun
    {
        protected const DongleLicenseId T5 = DongleLicenseId.APP_T5_FOR_GALNENIA_PROT7;
        protected const DongleLicenseId PD608 = DongleLicenseId.APP_PD608_FOR_GALNENIA_PROT7;

        /// <summary>The boxes shown so far, as "title|text".</summary>
        protected readonly List<string> Boxes = new List<string>();
        /// <summary>Answers a box, given its "title|text".</summary>
        protected Func<string, DialogResult> Answer = box => DialogResult.Cancel;
        /// <summary>Acts on the window once it shows; it ends by closing it.</summary>
        protected Action<FrmLicenseHandle> OnWindow = form => form.Close();
        /// <summary>The product that the run is for.</summary>
        protected DongleLicenseId Product = T5;

        protected ToolRun()
        {
            DongleLicenseManager.Simulate( null, null );
        }

        /// <summary>
        /// Runs Main. LicenseHelper keeps its first initialize for the whole process, so the helper
        /// is made here for Transcribe 5.0, and each run sets the mode of its arguments and Product.
        /// </summary>
        protected int Run( params string[] args )
        {
            LicenseHelper.initialize( T5, enAppMode.Get, false );
            enAppMode mode;
            if( args.Length > 1 && Enum.TryParse( args[ 1 ], true, out mode ) )
                LicenseHelper.I.ApplicationMode = mode;
            LicenseHelper.I.ApplicationType = Product;
            return (int) Answering( () => typeof( LicenseHelper ).Assembly.EntryPoint.Invoke( null, new object[] { args } ) );
        }

        protected object Answering( Func<object> call )
        {
            bool windowSeen = false;
            using( var timer = new System.Windows.Forms.Timer { Interval = 50 } )
            {
                timer.Tick += ( s, e ) =>
                {
                    foreach( Form form in Application.OpenForms.Cast<Form>().ToList() )
                    {
                        if( !form.Visible )
                            continue;
                        if( form is FrmLicenseHandle )
                        {
                            if( !windowSeen )
                            {
                                windowSeen = true;
                                OnWindow( (FrmLicenseHandle) form );
                            }
                        }
                        else if( form.DialogResult == DialogResult.None )
                        {
                            string box = form.Text + "|" + Field<string>( form, "msgbox_text" );
                            Boxes.Add( box );
                            form.DialogResult = Answer( box );
                        }
                    }
                };
                timer.Start();
                return call();
            }
        }

        protected static T Field<T>( object owner, string name )
        {
            return (T) owner.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( owner );
        }

        protected static string Text( FrmLicenseHandle form, string label )
        {
            return Field<Control>( form, label ).Text;
        }
    }
}
