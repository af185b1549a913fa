// Client script of SyleToComboBox. Box <crc> (text <crc>t, arrow <crc>a) has its list <crc>l (content
// <crc>c, items <crc>_<id>, slider <crc>s with arrows <crc>su/sd, bar <crc>sb, ruler <crc>sr); opening moves the list into
// the page's shared container cbcv (table cbcvt), placed under the box, or above it when the window
// has no room below. The instance object is window[crc+'L']. Every statement ends with a semicolon.
var cb = {
	o: null,
	t: null,
	f: null,
	v: null,
	d: null,
	$: function (id) {
		return document.getElementById(id);
	},
	// Wires box <crc> once its markup, its instance object and the container are there.
	i: function (crc, n) {
		var o = window[crc + 'L'], b = cb.$(crc);
		if (!o || !b || !cb.$('cbcv')) {
			if (n < 50) setTimeout(function () { cb.i(crc, n + 1); }, 100);
			return;
		}
		var a = cb.$(crc + 'a'), r = cb.$(crc + 'sr');
		o.crc = crc; o.b = b; o.l = cb.$(crc + 'l'); o.c = cb.$(crc + 'c');
		cmn.AddEv(b, 'click', function () { if (cb.o != o) cb.Opn(o); else if (!o.ao) cb.Cls(); });
		cmn.AddEv(b, 'mouseover', function () { if (cb.o == o) cb.ahs('+'); else if (o.ao) cb.Opn(o); });
		cmn.AddEv(b, 'mouseout', function () { if (cb.o == o) cb.ahs('-'); });
		cb.Sw(a, o.ma, o.maa);
		cb.Sw(cb.$(crc + 'su'), o.au, o.aua);
		cb.Sw(cb.$(crc + 'sd'), o.ad, o.ada);
		cb.Sw(r, o.r, o.ra);
		cmn.AddEv(cb.$(crc + 'su'), 'mousedown', function (e) { e.preventDefault(); cb.Rep(o, -16); });
		cmn.AddEv(cb.$(crc + 'sd'), 'mousedown', function (e) { e.preventDefault(); cb.Rep(o, 16); });
		cmn.AddEv(r, 'mousedown', function (e) { e.preventDefault(); cb.d = { o: o, y: e.clientY, t: o.c.scrollTop }; });
		cmn.AddEv(o.c, 'wheel', function (e) { e.preventDefault(); cb.Scr(o, o.c.scrollTop + (e.deltaY > 0 ? 32 : -32)); });
		cmn.AddEv(o.c, 'mouseover', function (e) {
			var it = cb.It(e.target);
			if (!it || it == o.h || it.getAttribute('data-d')) return;
			if (o.h) cb.Ovr(o, o.h, false);
			o.h = it;
			cb.Ovr(o, it, true);
			cmn.Run(o, o.ClOvr, it);
		});
		cmn.AddEv(o.c, 'mouseout', function (e) {
			var it = cb.It(e.target);
			if (it && it == o.h && !it.contains(e.relatedTarget)) { cb.Ovr(o, it, false); o.h = null; }
		});
		if (o.as) cmn.AddEv(o.c, 'mousemove', function (e) {
			var q = o.c.getBoundingClientRect();
			cb.Scr(o, (e.clientY - q.top) / q.height * (o.c.scrollHeight - o.c.clientHeight));
		});
	},
	// Swaps image e to its active picture while the mouse is over it.
	Sw: function (e, n, a) {
		if (!e) return;
		cmn.AddEv(e, 'mouseover', function () { if (a) e.src = a.src; });
		cmn.AddEv(e, 'mouseout', function () { e.src = n.src; });
	},
	// The item element holding node e, if any.
	It: function (e) {
		while (e && e.getAttribute) {
			if (e.getAttribute('data-i') != null) return e;
			e = e.parentNode;
		}
		return null;
	},
	// Hover look of an item: class <ccp>ItemOver and its iconOver picture.
	Ovr: function (o, it, on) {
		var im = it.getElementsByTagName('img')[0], id = it.getAttribute('data-i');
		if (on) it.classList.add(o.ccp + 'ItemOver'); else it.classList.remove(o.ccp + 'ItemOver');
		if (im && o['i' + id + 'Ic']) im.src = o['i' + id + (on ? 'IcO' : 'Ic')].src;
	},
	// Opens the list of o under its box, with the slider when it is taller than lsth.
	Opn: function (o) {
		cb.Cls();
		var v = cb.$('cbcv'), td = cb.$('cbcvt').rows[0].cells[0], s = cb.$(o.crc + 's'), k;
		for (k = 0; k < td.childNodes.length; k++) if (td.childNodes[k].style) td.childNodes[k].style.display = 'none';
		td.style.padding = '0px';
		td.appendChild(o.l);
		o.l.style.display = '';
		var q = o.b.getBoundingClientRect();
		v.style.left = (q.left + window.pageXOffset) + 'px';
		v.style.top = (q.bottom + window.pageYOffset) + 'px';
		v.style.zIndex = o.zi;
		o.l.style.width = q.width + 'px';
		o.c.style.height = '';
		s.style.display = 'none';
		if (o.c.scrollHeight > o.lsth) {
			o.c.style.height = o.lsth + 'px';
			s.style.display = '';
			cb.$(o.crc + 'sb').style.height = Math.max(o.lsth - cb.$(o.crc + 'su').offsetHeight - cb.$(o.crc + 'sd').offsetHeight, 0) + 'px';
		}
		cb.o = o;
		cb.Scr(o, o.c.scrollTop);
		if (q.bottom + v.offsetHeight > document.documentElement.clientHeight && q.top >= v.offsetHeight) v.style.top = (q.top + window.pageYOffset - v.offsetHeight) + 'px';
		v.style.visibility = 'visible';
		v.style.opacity = 1;
		if (o.TrEff) {
			var p = 0;
			v.style.opacity = 0;
			cb.f = setInterval(function () {
				p += Math.max(o.TrSpd, 1) / 50;
				if (p >= 1) { p = 1; clearInterval(cb.f); }
				v.style.opacity = p;
			}, 20);
		}
	},
	Cls: function () {
		var o = cb.o;
		clearTimeout(cb.t);
		clearInterval(cb.f);
		if (!o) return;
		if (o.h) { cb.Ovr(o, o.h, false); o.h = null; }
		cb.$('cbcv').style.visibility = 'hidden';
		o.l.style.display = 'none';
		cb.o = null;
	},
	// The mouse entered ('+') or left ('-') the open list; ListClose=Auto closes it soon after leaving.
	ahs: function (s) {
		clearTimeout(cb.t);
		if (s == '-' && cb.o && cb.o.acl) cb.t = setTimeout(cb.Cls, 500);
	},
	// Scrolls the list of o to y and moves the ruler along the bar.
	Scr: function (o, y) {
		var c = o.c, m = c.scrollHeight - c.clientHeight, r = cb.$(o.crc + 'sr');
		c.scrollTop = Math.max(0, Math.min(y, m));
		r.style.marginTop = (m > 0 ? Math.round(c.scrollTop / m * Math.max(cb.$(o.crc + 'sb').clientHeight - r.offsetHeight, 0)) : 0) + 'px';
	},
	// Scrolls by dy now and again every 50 ms while the slider arrow is held.
	Rep: function (o, dy) {
		cb.Scr(o, o.c.scrollTop + dy);
		clearInterval(cb.v);
		cb.v = setInterval(function () { cb.Scr(o, o.c.scrollTop + dy); }, 50);
	},
	// A click in the list: the chosen item runs its client code, shows in the box, is stored in
	// si_<crc>_vs and <crc>h, then navigates or posts back.
	SmClk: function (cv) {
		var o = cb.o, e = window.event, it = e ? cb.It(e.target) : null;
		if (!o || !it || it.getAttribute('data-d')) return;
		var id = it.getAttribute('data-i'), clk = it.getAttribute('data-clk'), h = it.getAttribute('data-href'), g = it.getAttribute('data-tgt'), k;
		cmn.Run(o, clk ? clk : o.ClClk, it);
		cb.Cls();
		for (k = 0; k < o.c.childNodes.length; k++) if (o.c.childNodes[k].classList) o.c.childNodes[k].classList.remove(o.ccp + 'ItemSelected');
		it.classList.add(o.ccp + 'ItemSelected');
		cb.$(o.crc + 't').innerHTML = it.innerHTML;
		cmn.SVs('si_', o.crc, id);
		cb.$(o.crc + 'h').value = o.crc + '_' + id;
		if (h) {
			if (g) window.open(h, g); else window.location.href = h;
		}
		else if (it.getAttribute('data-pb') == 'true') __doPostBack(o.uid, id);
	}
};
cmn.AddEv(document, 'mouseup', function () { clearInterval(cb.v); cb.d = null; });
cmn.AddEv(document, 'mousemove', function (e) {
	var d = cb.d;
	if (!d) return;
	var c = d.o.c, room = cb.$(d.o.crc + 'sb').clientHeight - cb.$(d.o.crc + 'sr').offsetHeight;
	if (room > 0) cb.Scr(d.o, d.t + (e.clientY - d.y) * (c.scrollHeight - c.clientHeight) / room);
});
cmn.AddEv(document, 'click', function (e) {
	var o = cb.o;
	if (o && !o.b.contains(e.target) && !cb.$('cbcv').contains(e.target)) cb.Cls();
});
