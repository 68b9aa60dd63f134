namespace Obdatra.EngineeringBase.Client.EasyControls
{
    using Obdatra.EngineeringBase.Client.Runtime;
    using System;

    /// <summary>
    /// Provides data for the ExecuteBaseMethod event of the tree.
    /// </summary>
    public class TreeExecuteBaseMethodEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the user Command.
        /// </summary>
        public OperationCommand Command { get; private set; }

        /// <summary>
        /// Gets or sets the value indicating whether the command is handled.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeExecuteBaseMethodEventArgs"/> class.
        /// </summary>
        /// <param name="command">The user command.</param>
        /// <param name="handled">if set to <c>true</c> the command is handled.</param>
        public TreeExecuteBaseMethodEventArgs(OperationCommand command, bool handled)
        {
            this.Command = command;
            this.Handled = handled;
        }
    }

    /// <summary>
    /// Provides data for the TreeRightMouseButtonUp event
    /// </summary>
    public class TreeRightMouseButtonUpEventArgs : EventArgs
    {
        /// <summary>
        /// Gets X Position of Mouse
        /// </summary>
        public int PosX { get; private set; }

        /// <summary>
        /// Gets Y Position of Mouse
        /// </summary>
        public int PosY { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="TreeRightMouseButtonUpEventArgs"/> class.
        /// </summary>
        /// <param name="xPos">The x position.</param>
        /// <param name="yPos">The y position.</param>
        public TreeRightMouseButtonUpEventArgs(int xPos, int yPos)
        {
            this.PosX = xPos;
            this.PosY = yPos;
        }
    }

    /// <summary>
    /// Provides data for the TreeKeyDown event
    /// </summary>
    public class TreeKeyDownEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the key, which has been pressed.
        /// </summary>
        public int Key { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="TreeKeyDownEventArgs"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public TreeKeyDownEventArgs(int key)
        {
            this.Key = key;
        }
    }

    /// <summary>
    /// Provides data for the TreeKeyUp event
    /// </summary>
    public class TreeKeyUpEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the key, which has been released.
        /// </summary>
        public int Key { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="TreeKeyUpEventArgs"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public TreeKeyUpEventArgs(int key)
        {
            this.Key = key;
        }
    }
}
