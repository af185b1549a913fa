// The stand-alone script of a BuilderMode menu draws it into a page without the control.
PutMenu_m('/Menu', 'dest');
Steps([
	function () { F('_b', 'mouseover'); },
	function () {
		L('b', Shown('b') + ',' + K('_b') + ',' + E('_b1').textContent);
		Done();
	}
]);
