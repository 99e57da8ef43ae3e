/*
 * Base for formula function channels that combine operand stack items into one operation node. The
 * constructor subscribes to each non-null operand's SourceChanged event, and Dispose removes those
 * handlers again. AddNodesToMainframe first checks CanDeployToMainframe, then adds every operand's
 * nodes, and finally registers this function node with the operand node ids in operand order.
 * Derived classes only supply the Operation code.
 */
using System.Collections.Generic;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
	public abstract class RTFunctionBase : RTFDBChannelBase
	{
        private readonly RTParseStackItem[] _mOperands;

        internal RTFunctionBase(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands,
            IRTFunctionInfo functionInfo) :
            base(mf, null, channel, functionInfo)
        {
            // The array is kept as given. Null entries stand for omitted optional operands and are
            // skipped here and in Dispose.
            _mOperands = operands;
            if (_mOperands != null)
            {
                foreach (var ops in _mOperands)
                {
                    if (ops != null)
                        ops.SourceChanged += FireSourceChanged;
                }
            }
        }

		public override bool CanDeployToMainframe()
		{
			// The minimum count is enforced only when FunctionInfo is non-null. Null operands are
			// not asked whether they can deploy.
			if (FunctionInfo != null &&
				_mOperands.Length < FunctionInfo.MinimumParameterCount)
				return false;

			foreach (var ops in _mOperands)
			{
				if (ops != null && !ops.CanDeployToMainframe())
					return false;
			}

			return true;
		}

		public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
		{
			if (!CanDeployToMainframe())
				return CtrlRTFormulaDBResult.cwFault;

			var operList = new List<int>();
			foreach (var ops in _mOperands)
			{
				if (ops != null)
				{
					// Operands are added before this node so that their NodeId values exist when
					// operList is built. False marks them as not top of stack. The first fault is
					// returned at once.
					var opsResult = ops.AddNodesToMainframe(false);
					if (opsResult == CtrlRTFormulaDBResult.cwFault)
						return opsResult;
					operList.Add(ops.NodeId);
				}
				else
				{
					operList.Add(899); // Specifies no valid node id
				}
			}

            var formulaId = FormulaID;
            var nodeId = NodeId;
            return MainFrame.RTFDBAddFunctionNode(formulaId, nodeId, Operation, operList);
        }

        public override void Dispose()
        {
            if(_mOperands != null)
            {
                foreach (var ops in _mOperands)
                {
                    if (ops != null)
                        ops.SourceChanged -= FireSourceChanged;
                }
            }
        }

		protected override List<RTParseStackItem> GetFunctionOperands()
		{
			// Returns a new list, so changes made to it do not alter the stored array.
			return new List<RTParseStackItem>(_mOperands);
		}

		/// <summary>
		/// Each derived function chooses the operation the node performs, for example cSin or cAbs.
		/// </summary>
		protected abstract CtrlRTFormulaDBOperation Operation { get; }
	}
}
